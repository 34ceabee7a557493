/*
 * Scales encoded image bytes down to fit within a maximum width and height while keeping the
 * aspect ratio, then re-encodes the result. The three-argument overload defaults the output format
 * to JPEG and delegates to the four-argument one, which decodes the bytes, computes the target
 * size, draws the thumbnail and returns the encoded bytes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// NXでイメージを操作するときのユーティリティ
	/// </summary>
	public static class NXImageUtility
	{
		/// <summary>
		/// デフォルトのイメージフォーマットはJpeg
		/// </summary>
		public static readonly ImageFormat DEFAULT_THUMB_IMG_FORMAT = ImageFormat.Jpeg;

		/// <summary>
		/// サムネイルを取得します
		/// </summary>
		/// <param name="data">圧縮前のデータ</param>
		/// <param name="maxWidth">幅の最大値</param>
		/// <param name="maxHeight">高さの最大値</param>
		/// <returns>圧縮後のデータ</returns>
		public static byte[] GetThumbnailImage(byte[] data, double maxWidth, double maxHeight)
		{
			return GetThumbnailImage(data, maxWidth, maxHeight, DEFAULT_THUMB_IMG_FORMAT);
		}

		/// <summary>
		/// サムネイルを取得します
		/// </summary>
		/// <param name="data">圧縮前のデータ</param>
		/// <param name="maxWidth">幅の最大値</param>
		/// <param name="maxHeight">高さの最大値</param>
		/// <param name="imageFormat">イメージ形式</param>
		/// <returns>圧縮後のデータ</returns>
		public static byte[] GetThumbnailImage(byte[] data, double maxWidth, double maxHeight, ImageFormat imageFormat)
		{
			// The source stream stays open until after the save below, because GDI+ needs it for
			// the whole life of an image read from a stream.
			using (var stream = new MemoryStream(data))
			{
				var originalImage = Image.FromStream(stream);

				// サムネイル用サイズを計算
				double thumbW = originalImage.Width;
				double thumbH = originalImage.Height;
				double widthRatio = thumbW / maxWidth;
				double heightRatio = thumbH / maxHeight;
				// An image already inside both limits keeps its size, so nothing is ever enlarged.
				if (thumbW > maxWidth || thumbH > maxHeight)
				{
					// The side that exceeds its limit by the larger ratio is pinned to that limit,
					// and the other side is divided by the same ratio. For example, 800x600 into
					// 200x200 gives ratios 4 and 3, so the result is 200x150.
					if (widthRatio > heightRatio)
					{
						thumbW = maxWidth;
						thumbH /= widthRatio;
					}
					else
					{
						thumbW /= heightRatio;
						thumbH = maxHeight;
					}
				}

				// サムネイル用イメージを作成
				var thumbImg = originalImage.GetThumbnailImage((int)thumbW, (int)thumbH, () => false, IntPtr.Zero);
				// サムネイル用イメージを保存する（元のイメージとサムネイル用イメージも破棄する）
				using (originalImage)
				using (thumbImg)
				using (var outputStream = new MemoryStream())
				{
					// Sizes are truncated to int before drawing, and the original image, the
					// thumbnail and the output stream are all disposed once the bytes are copied
					// out.
					thumbImg.Save(outputStream, imageFormat);
					return outputStream.ToArray();
				}
			}
		}
	}
}
