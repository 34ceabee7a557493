/*
 * Tests framework helpers: coded messages from NXUtility.GetMessage, exceptions that carry codes
 * and survive NXUtility serialization, error codes from failed serialization, a file round-trip
 * through NXSerializerFileUtility with its result values, aspect-preserving JPEG thumbnails, and
 * string conversions for enums and product IDs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PRIDARO.NX.Framework.Utility;
using Xunit;

namespace NX.Tests.Utility
{
	/// <summary>
	/// 002 フレームワークユーティリティのジョブ
	/// </summary>
	public class FrameworkUtilityTests
	{
		/// <summary>
		/// Has no Serializable attribute, so IsSerializable is false and Serialize fails with
		/// 00820021.
		/// </summary>
		private class NotSerializable { }

		[Fact]
		public void GetMessage_ByCodeAndLanguage()
		{
			Assert.Equal("NX復号実行エラーが発生しました。", NXUtility.GetMessage("00820019", NXLanguageCode.Japanease));
			Assert.Equal("An NX decryption error occurred.", NXUtility.GetMessage("00820019", NXLanguageCode.English));
			// The message text has a placeholder that the trailing argument fills.
			Assert.Equal("Failed to load the assembly. Assembly name: X", NXUtility.GetMessage("00820026", NXLanguageCode.English, "X"));
			// An undefined code gives a fixed fallback text, and an empty code gives its own text.
			Assert.Equal("The message that you specified is not defined.", NXUtility.GetMessage("99999999", NXLanguageCode.English));
			Assert.Equal("Input Message Code is Null or Empty.", NXUtility.GetMessage("", NXLanguageCode.English));
		}

		[Fact]
		public void CodedException_KeepsCodeAndMessageThroughSerialization()
		{
			// The exception message starts with the bracketed code and includes the argument.
			var ex = new NXSystemException("00820030", "Sample.Class");
			Assert.StartsWith("[00820030]", ex.Message);
			Assert.Contains("Sample.Class", ex.Message);

			// A round trip through Serialize and Deserialize keeps both ErrorCode and
			// ErrorMessage.
			var back = (NXSystemException)NXUtility.Deserialize(NXUtility.Serialize(ex));
			Assert.Equal("00820030", back.ErrorCode);
			Assert.Equal(ex.ErrorMessage, back.ErrorMessage);

			var db = new NXDataBaseException();
			Assert.Equal(NXDataBaseException.ERROR_CODE, db.ErrorCode);
			Assert.StartsWith("[00820001]", db.ErrorMessage);
		}

		[Fact]
		public void Serialize_Failures_GiveCodedExceptions()
		{
			Assert.True(NXUtility.IsSerializable(new NXSystemException()));
			Assert.True(NXUtility.IsSerializable("text"));
			Assert.False(NXUtility.IsSerializable(new NotSerializable()));

			Assert.Equal("00820021", Assert.Throws<NXSystemException>(() => NXUtility.Serialize(new NotSerializable())).ErrorCode);
			// Bytes that are not a serialized object give 00820025.
			Assert.Equal("00820025", Assert.Throws<NXSystemException>(() => NXUtility.Deserialize(new byte[] { 1, 2, 3 })).ErrorCode);
		}

		[Fact]
		public void SerializerFile_RoundTripAndBadArguments()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				string path = Path.Combine(dir, "obj.bin");
				Exception error;
				Assert.Equal(SerializerResultValue.Complete, NXSerializerFileUtility.CreateObjectFile(path, "日本語の値", out error));
				// ReadObjectFile needs a non-null target passed by ref. A null one gives
				// NotObject.
				object target = string.Empty;
				Assert.Equal(SerializerResultValue.Complete, NXSerializerFileUtility.ReadObjectFile(path, ref target, out error));
				Assert.Equal("日本語の値", target);

				// A missing directory gives NotPath when writing, and a null object gives
				// NotObject.
				Assert.Equal(SerializerResultValue.NotPath, NXSerializerFileUtility.CreateObjectFile(Path.Combine(dir, "no", "x.bin"), "v", out error));
				Assert.Equal(SerializerResultValue.NotObject, NXSerializerFileUtility.CreateObjectFile(path, null, out error));
				Assert.Equal(SerializerResultValue.NotPath, NXSerializerFileUtility.ReadObjectFile(Path.Combine(dir, "none.bin"), ref target, out error));
				object nothing = null;
				Assert.Equal(SerializerResultValue.NotObject, NXSerializerFileUtility.ReadObjectFile(path, ref nothing, out error));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void GetThumbnailImage_KeepsAspectRatioInsideBounds()
		{
			byte[] data;
			using (var bmp = new Bitmap(400, 200))
			using (var ms = new MemoryStream())
			{
				bmp.Save(ms, ImageFormat.Png);
				data = ms.ToArray();
			}

			// A 400x200 image fitted into 100x100 is limited by width: the factor 100/400 = 0.25
			// gives 100x50. The output is JPEG even though the input was PNG.
			byte[] thumb = NXImageUtility.GetThumbnailImage(data, 100, 100);
			using (var img = Image.FromStream(new MemoryStream(thumb)))
			{
				Assert.Equal(100, img.Width);
				Assert.Equal(50, img.Height);
				Assert.Equal(ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
			}
		}

		[Fact]
		public void EnumNamesAndProducts()
		{
			Assert.Equal("ja-JP", NXLanguage.Japanease.GetNameString());
			Assert.Equal(".zip", NXFileType.ZIP.GetExtentionString());
			Assert.Equal("\"", NXFieldModifier.DoubleQuotation.GetModifierString());
			Assert.Equal("HR", SystemIDConst.ConvertProduct(SystemIDConst.HR));
			// Unknown and null product IDs both map to an empty string.
			Assert.Equal(string.Empty, SystemIDConst.ConvertProduct("99"));
			Assert.Equal(string.Empty, SystemIDConst.ConvertProduct(null));
		}
	}
}
