namespace PRIDARO.NX.Management.Tools.IO
{

    /// <summary>
    /// 対象の位置列挙型
    /// </summary>
    public enum PermissionSetPnt
    {
        /// <summary>
        /// 指定されたフォルダ
        /// </summary>
        ONLY_STE_FOLDER,
        /// <summary>
        /// 指定されたフォルダ、サブフォルダ及びファイル
        /// </summary>
        STE_FOLDER_AND_SUBFOLDER_AND_FIL,
        /// <summary>
        /// 指定されたフォルダ及びサブフォルダ
        /// </summary>
        STE_FOLDER_AND_SUBFOLDER,
        /// <summary>
        /// 指定されたフォルダ及びファイル
        /// </summary>
        STE_FOLDER_AND_FIL,
        /// <summary>
        /// サブフォルダ及びファイル
        /// </summary>
        SUBFOLDER_AND_FIL,
        /// <summary>
        /// サブフォルダのみ
        /// </summary>
        ONLY_SUBFOLDER,
        /// <summary>
        /// ファイルのみ
        /// </summary>
        ONLY_FIL
    }
}
