namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// 非同期処理において利用するファイルのタイプ
	/// </summary>
	public static class AsyncFileType
	{
		/// <summary>
		/// ASYNCパラメタファイル名
		/// path+fileName+ASYNC_PARAM_FILE_NAME
		/// </summary>
		public const string ASYNC_PARAM_FILE_NAME = "_PARAM.gzip";

		/// <summary>
		/// ASYNC処理結果ファイル名
		/// path+fileName+ASYNC_RESULT_FILE_NAME
		/// </summary>
		public const string ASYNC_RESULT_FILE_NAME = "_RESULT.gzip";

		/// <summary>
		/// ASYNC例外ファイル名
		/// path+fileName+ASYNC_ERROR_FILE_NAME
		/// </summary>
		public const string ASYNC_ERROR_FILE_NAME = "_EXCEPTION.gzip";
	}
}
