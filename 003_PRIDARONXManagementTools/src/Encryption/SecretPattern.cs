namespace PRIDARO.NX.Management.Tools.Encryption
{
    /// <summary>
    /// DBログインパスワードの暗号化済データのパターン
    /// </summary>
    public enum SecretPattern
    {
        /// <summary>
        /// DB接続文字列
        /// </summary>
        DBScript,
        /// <summary>
        /// RdEnc.GetEncString
        /// </summary>
        RMEncFile,
        /// <summary>
        /// 既定
        /// </summary>
        Default,
    }
}
