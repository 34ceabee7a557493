namespace PRIDARO.NX.Management.Tools.Security
{
	/// <summary>
	/// DuplicateToken に渡す偽装レベル（Win32 の SECURITY_IMPERSONATION_LEVEL の値）
	/// </summary>
	public enum SecurityImpersonationLevel
	{
		/// <summary>
		/// 偽装（SecurityImpersonation）
		/// </summary>
		Impersonation = 2,
	}
}
