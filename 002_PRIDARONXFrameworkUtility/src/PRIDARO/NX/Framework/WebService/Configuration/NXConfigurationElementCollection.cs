using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration
{
	/// <summary>
	/// 設定要素コレクションの基底クラスです。
	/// 列挙、Clear、Add を提供し、キーは派生クラスが決めます。
	/// </summary>
	/// <typeparam name="TElement">要素の型。</typeparam>
	public abstract class NXConfigurationElementCollection<TElement> : ConfigurationElementCollection
		where TElement : ConfigurationElement, new()
	{
		/// <summary>
		/// 新しい要素を作成します。
		/// </summary>
		/// <returns>新しい要素。</returns>
		protected override ConfigurationElement CreateNewElement()
		{
			return new TElement();
		}

		/// <summary>
		/// 要素を追加します。
		/// </summary>
		/// <param name="element">追加する要素。</param>
		public void Add(TElement element)
		{
			BaseAdd(element);
		}

		/// <summary>
		/// すべての要素を削除します。
		/// </summary>
		public void Clear()
		{
			BaseClear();
		}
	}
}
