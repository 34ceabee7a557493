/*
 * Describes security configuration: a keyed list of crypto providers and a conventional-encryption
 * block. Each provider is a named class/assembly pair. The conventional-encryption block turns
 * encryption on or off and names the provider to use. Providers are looked up by Name.
 * CryptoProviderName is a free string, and nothing here checks that it matches an entry.
 */
using System.Configuration;

namespace PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection
{
	/// <summary>
	/// セキュリティ設定要素です。
	/// </summary>
	public class SecurityElement : ConfigurationElement
	{
		/// <summary>
		/// 暗号化設定を取得します。
		/// </summary>
		[ConfigurationProperty("cryptography")]
		public CryptographyElement Cryptography
		{
			get { return (CryptographyElement)base["cryptography"]; }
		}
	}

	/// <summary>
	/// 暗号化設定要素です。
	/// </summary>
	public class CryptographyElement : ConfigurationElement
	{
		/// <summary>
		/// 暗号化プロバイダのコレクションを取得します。
		/// </summary>
		[ConfigurationProperty("cryptoProviders")]
		public NamedClassAssemblyElementCollection<CryptoProviderElement> CryptoProviders
		{
			// Built on NamedClassAssemblyElementCollection, so provider entries are keyed by their
			// required name attribute.
			get { return (NamedClassAssemblyElementCollection<CryptoProviderElement>)base["cryptoProviders"]; }
		}

		/// <summary>
		/// 共通暗号化機構の設定を取得します。
		/// </summary>
		[ConfigurationProperty("conventionalEncryption")]
		public ConventionalEncryptionElement ConventionalEncryption
		{
			get { return (ConventionalEncryptionElement)base["conventionalEncryption"]; }
		}
	}

	/// <summary>
	/// 暗号化プロバイダ要素です。
	/// </summary>
	public class CryptoProviderElement : NamedClassAssemblyElement
	{
	}

	/// <summary>
	/// 共通暗号化機構の設定要素です。
	/// </summary>
	public class ConventionalEncryptionElement : ConfigurationElement
	{
		/// <summary>
		/// 暗号化の有効・無効を取得または設定します。
		/// </summary>
		[ConfigurationProperty("isValid")]
		public bool IsValid
		{
			// When isValid is omitted this reads false, so conventional encryption stays off
			// unless it is switched on.
			get { return (bool)base["isValid"]; }
			set { base["isValid"] = value; }
		}

		/// <summary>
		/// 使用する暗号化プロバイダ名を取得または設定します。
		/// </summary>
		[ConfigurationProperty("cryptoProviderName")]
		public string CryptoProviderName
		{
			get { return (string)base["cryptoProviderName"]; }
			set { base["cryptoProviderName"] = value; }
		}
	}
}
