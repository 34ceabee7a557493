namespace PRIDARO.NX.Management.Tools.Configuration.Sections
{
    /// <summary>
    /// Nxスペースのコンフィグ設定オブジェクトインタフェース。
    /// プロパティグリッドで編集する設定オブジェクト（接続やプロバイダなど）に付けてください。
    /// </summary>
    interface INXConfigObject
    {
    }
}
