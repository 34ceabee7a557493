/*
 * Provides the configuration shapes that name a class together with its assembly. There is a plain
 * pair, a provider variant keyed by a required name, and an abstract inspector variant that also
 * carries an order. Both generic collections create their element type through the shared base
 * collection and differ only in their key: providers use Name and inspectors use ClassName.
 */
using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection
{
	/// <summary>
	/// クラスの完全名とアセンブリ名を持つ設定要素です。
	/// </summary>
	public class ClassAssemblyElement : ConfigurationElement
	{
		/// <summary>
		/// クラスの完全名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("className")]
		public string ClassName
		{
			get { return (string)base["className"]; }
			set { base["className"] = value; }
		}

		/// <summary>
		/// クラスが含まれるアセンブリ名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("assemblyName")]
		public string AssemblyName
		{
			get { return (string)base["assemblyName"]; }
			set { base["assemblyName"] = value; }
		}
	}

	/// <summary>
	/// 名前付きのクラス・アセンブリ設定要素（プロバイダ）です。
	/// </summary>
	public class NamedClassAssemblyElement : ClassAssemblyElement
	{
		/// <summary>
		/// 名前を取得または設定します。
		/// </summary>
		[ConfigurationProperty("name", IsKey = true, IsRequired = true)]
		public string Name
		{
			get { return (string)base["name"]; }
			set { base["name"] = value; }
		}
	}

	/// <summary>
	/// 名前付きクラス・アセンブリ設定要素のコレクションです（キーは名前）。
	/// </summary>
	/// <typeparam name="TElement">要素の型。</typeparam>
	public class NamedClassAssemblyElementCollection<TElement> : NXConfigurationElementCollection<TElement>
		where TElement : NamedClassAssemblyElement, new()
	{
		/// <summary>
		/// 要素のキー（名前）を返します。
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// Because the key is Name, two providers can use the same class as long as their names
			// differ.
			return ((NamedClassAssemblyElement)element).Name;
		}
	}

	/// <summary>
	/// 実行順序を持つインスペクター設定要素の基底クラスです。
	/// </summary>
	public abstract class InspectorElement : ClassAssemblyElement
	{
		/// <summary>
		/// 実行順序を取得または設定します。
		/// </summary>
		[ConfigurationProperty("order")]
		public int Order
		{
			// When the order attribute is omitted, this reads as 0.
			get { return (int)base["order"]; }
			set { base["order"] = value; }
		}
	}

	/// <summary>
	/// インスペクター設定要素のコレクションです（キーはクラス名）。
	/// </summary>
	/// <typeparam name="TElement">要素の型。</typeparam>
	public class InspectorElementCollection<TElement> : NXConfigurationElementCollection<TElement>
		where TElement : InspectorElement, new()
	{
		/// <summary>
		/// 要素のキー（クラス名）を返します。
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// The key is the class name, not Order, so entries are told apart by class. Order
			// plays no part in how this collection identifies them.
			return ((InspectorElement)element).ClassName;
		}
	}
}
