namespace PRIDARO.NX.Framework.Utility
{
	/// <summary>
	/// データベース種別定数クラス
	/// </summary>
	public enum NXDatabaseType
	{
		/// <summary>
		/// オラクル定数
		/// </summary>
		Oracle = 1,

		/// <summary>
		/// Microsoft SQL Server 定数
		/// </summary>
		SqlServer,

		/// <summary>
		/// その他の種別定数
		/// </summary>
		Other
	}
}
