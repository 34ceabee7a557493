/*
 * Writes an object to a file as gzip-compressed binary XML produced by DataContractSerializer, and
 * reads it back the same way. Both methods report the outcome as a SerializerResultValue code and
 * hand any caught exception back through an out parameter instead of throwing. Reading needs a
 * non-null object of the expected runtime type, because that type, not the file, decides which
 * contract is used. For exceptions, the type of their Data dictionary is added as a known type on
 * both sides, so writer and reader must agree.
 */
using System.Runtime.Serialization;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;

namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// シリアライザファイルユーティリティクラス
	/// </summary>
	public static class NXSerializerFileUtility
	{
		/// <summary>
		/// シリアライザファイルを作成します。
		/// </summary>
		/// <param name="path">ファイルへのパス</param>
		/// <param name="target">シリアライズ対象オブジェクト</param>
		/// <param name="error">エラー情報</param>
		/// <returns>処理結果</returns>
		public static string CreateObjectFile(string path, object target, out System.Exception error)
		{
			// 戻り値初期化
			error = null;

			// パス
			if (string.IsNullOrEmpty(path) || !Directory.Exists(Path.GetDirectoryName(path)))
			{
				// Only the directory must already exist; the file itself is created, or truncated
				// if it exists, by FileMode.Create.
				return SerializerResultValue.NotPath;
			}

			// シリアライズ対象オブジェクト
			if (target == null)
			{
				return SerializerResultValue.NotObject;
			}

			try
			{
				// シリアライズを行う
				using (Stream fs = new FileStream(path, FileMode.Create))
				{
					// Closing the binary writer before this gzip stream is disposed flushes the
					// remaining XML into the compressor before the gzip footer is written.
					using (GZipStream gz = new GZipStream(fs, CompressionMode.Compress, true))
					{
						DataContractSerializer serializer;

						// This known-type list must match the one ReadObjectFile builds, or the
						// Data contents cannot be read back.
						if (target is System.Exception)
						{
							// 例外の場合KnownType指定しないと復元できないため
							IEnumerable<System.Type> knownTypes = new List<System.Type> { ((System.Exception)target).Data.GetType() };
							serializer = new DataContractSerializer(target.GetType(), knownTypes);
						}
						else
						{
							serializer = new DataContractSerializer(target.GetType());
						}
						// XmlWriterでエンコード
						XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(gz);
						// シリアライズ実行
						serializer.WriteObject(writer, target);
						// 後始末
						writer.Close();
					}
				}

				return SerializerResultValue.Complete;
			}
			catch (System.Exception ex)
			{
				error = ex;
				// 失敗
				return SerializerResultValue.SerializerBust;
			}
		}

		/// <summary>
		/// シリアライザファイルを読み込みます
		/// </summary>
		/// <param name="path">ファイルへのパス</param>
		/// <param name="target">シリアライズ対象オブジェクト</param>
		/// <param name="error">エラー情報</param>
		/// <returns>処理結果</returns>
		public static string ReadObjectFile(string path, ref object target, out System.Exception error)
		{
			// 戻り値初期化
			error = null;

			// パス
			if (!File.Exists(path))
			{
				return SerializerResultValue.NotPath;
			}

			// シリアライズファイル格納オブジェクト
			if (target == null)
			{
				return SerializerResultValue.NotObject;
			}

			// The target passed in only serves as a type template. On success it is replaced by
			// the deserialized object, and on any failure it is left unchanged.
			try
			{
				// シリアライズファイルの読み込み
				using (Stream fs = new FileStream(path, FileMode.Open))
				{
					// The reader below uses XmlDictionaryReaderQuotas.Max, so large payloads are
					// not rejected by the default size limits.
					using (GZipStream gz = new GZipStream(fs, CompressionMode.Decompress, true))
					{
						DataContractSerializer serializer;

						if (target is System.Exception)
						{
							// 例外の場合はKnownType指定しないと復元できないため
							IEnumerable<System.Type> knownTypes = new List<System.Type> { ((System.Exception)target).Data.GetType() };
							serializer = new DataContractSerializer(target.GetType(), knownTypes);
						}
						else
						{
							serializer = new DataContractSerializer(target.GetType());
						}
						// XmlReaderでデコード
						XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(gz, XmlDictionaryReaderQuotas.Max);
						// シリアライズ結果の格納
						target = serializer.ReadObject(reader);
					}
				}

				return SerializerResultValue.Complete;
			}
			catch (System.Exception ex)
			{
				// Failures from opening, decompressing or deserializing all end here, so callers
				// must check the returned code and the error.
				error = ex;
				return SerializerResultValue.SerializerBust;
			}
		}
	}
}
