using System.Runtime.InteropServices;

namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// NXで共通で使用するユーティリティ
	/// </summary>
	public static class NXCOREUtility
	{
		#region public method(暗号化、複合化処理)

		/// <summary>
		///　渡された文字列を3DES方式で暗号化します。
		/// </summary>
		/// <param name="inputString">入力文字列</param>
		/// <param name="keyString">キー文字列</param>
		/// <returns>暗号化文字列</returns>
		public static string EncryptStringWith3DES(string inputString, string keyString)
		{
			// PtrToStringAnsi yields null only for a zero pointer, so a zero return from the
			// native call is reported as NXApplicationException.
			string ret = Marshal.PtrToStringAnsi(SS_EnCrypt(inputString, keyString));

			if (ret == null)
			{
				throw new NXApplicationException();
			}

			return ret;
		}

		/// <summary>
		/// 渡された文字列を復号化します。
		/// </summary>
		/// <param name="inputString">入力文字列</param>
		/// <param name="keyString">キー文字列</param>
		/// <returns>複合化文字列</returns>
		public static string DecryptStringWith3DES(string inputString, string keyString)
		{
			// Same rule as encryption: a zero pointer from the native call becomes
			// NXApplicationException.
			string ret = Marshal.PtrToStringAnsi(SS_DeCrypt(inputString, keyString));

			if (ret == null)
			{
				throw new NXApplicationException();
			}
	
			return ret;
		}

		/// <summary>
		/// パスワードのエスケープ処理を行います
		/// </summary>
		/// <param name="pwd"></param>
		/// <returns></returns>
		public static string EscapePwdString(string pwd)
		{
			// Removes every double quote and leaves other characters alone; a null pwd throws
			// NullReferenceException.
			return pwd.Replace("\"", "");
		}
		#endregion

		#region protected method

		/// <summary>
		/// 3DES暗号化を行います
		/// </summary>
		/// <param name="inputString"></param>
		/// <param name="keyString"></param>
		/// <returns></returns>
		[DllImport("PRJECT64")]
		private static extern System.IntPtr SS_EnCrypt(string inputString, string keyString);

		/// <summary>
		/// 3DES複合化を行います
		/// </summary>
		/// <param name="inputString"></param>
		/// <param name="keyString"></param>
		/// <returns></returns>
		[DllImport("PRJECT64")]
		private static extern System.IntPtr SS_DeCrypt(string inputString, string keyString);

		#endregion
	}

}
