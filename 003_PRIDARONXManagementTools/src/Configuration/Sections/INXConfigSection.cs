using PRIDARO.NX.Framework.WebService.Configuration;

namespace PRIDARO.NX.Management.Tools.Configuration.Sections
{
    /// <summary>
    /// Nxスペースのコンフィグ設定クラスインタフェース。
    /// もろの設定クラス（サーバ設定とかリトライ間、隔設定）に食わせてください。
    /// </summary>
    interface INXConfigSection
    {
        /// <summary>
        /// Configuration設定メソッド。
        /// 各クラスに応じたConfiguration設定メソッドを記載してください。
        /// </summary>
        /// <param name="rootConfig">既定のConfiguration。</param>
        void SetConfiguration(NXServerConfiguration rootConfig);

        /// <summary>
        /// キープロパティを返すメソッド。
        /// </summary>
        /// <returns>キープロパティ</returns>
        string GetKeyPropertyString();
    }
}
