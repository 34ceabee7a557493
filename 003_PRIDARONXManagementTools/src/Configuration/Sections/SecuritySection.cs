/*
 * Wraps the security part of an NXServerConfiguration as nested sections: a crypto provider list
 * and the conventional encryption switch. Constructors read the root configuration top-down.
 * SetConfiguration delegates down to CryptoProvidersSection, which clears and rebuilds the
 * provider collection, and to ConventionalEncryptionSection, which copies two scalars. Only
 * ConventionalEncryptionSection builds a non-null key string, from its provider name and flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIDARO.NX.Framework.WebService.Configuration;
using ConfigFrameworkSection = PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection;

namespace PRIDARO.NX.Management.Tools.Configuration.Sections
{

    /// <summary>
    /// セキュリティ関係設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class SecuritySection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("暗号化設定を設定します。")]
        public CryptographySection Cryptography { get; set; }

        /// <summary>
        /// Building Cryptography here also builds both of its children, so the whole security
        /// subtree is snapshotted at once.
        /// </summary>
        internal SecuritySection(NXServerConfiguration rootConfig)
        {
            this.Cryptography = new CryptographySection(rootConfig);
        }

        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            ((INXConfigSection)this.Cryptography).SetConfiguration(rootConfig);
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }
    }

    /// <summary>
    /// セキュリティ関係設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class CryptographySection  : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("暗号化プロバイダを設定します。")]
        public CryptoProvidersSection CryptoProviders { get; set; }

        [Category("NXServerConfiguration"), Description("共通暗号化機構を設定します。")]
        public ConventionalEncryptionSection ConventionalEncryption { get; set; }

        /// <summary>
        /// Both children read the same root. Providers and encryption settings are independent
        /// copies, and nothing checks that CryptoProviderName names an entry in CryptoProviders.
        /// </summary>
        internal CryptographySection(NXServerConfiguration rootConfig)
        {
            this.CryptoProviders = new CryptoProvidersSection(rootConfig);
            this.ConventionalEncryption = new ConventionalEncryptionSection(rootConfig);
        }

        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            ((INXConfigSection)this.CryptoProviders).SetConfiguration(rootConfig);
            ((INXConfigSection)this.ConventionalEncryption).SetConfiguration(rootConfig);
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }
    }

    /// <summary>
    /// Is itself the provider list: inheriting from List gives index, add and remove operations
    /// directly, and the string indexer adds lookup by name.
    /// </summary>
    public class CryptoProvidersSection : List<NamedClassAssemblyObject>, INXConfigSection
    {
        /// <summary>
        /// Lookup uses ordinal, case-sensitive string equality on Name. With duplicate names, only
        /// the first match is seen.
        /// </summary>
        public NamedClassAssemblyObject this[string name]
        {
            get
            {
                // Returns null when no provider has the name, including when the list is empty.
                NamedClassAssemblyObject value = null;
                foreach (NamedClassAssemblyObject tmp in this)
                {
                    if (tmp.Name == name)
                    {
                        value = tmp;
                        break;
                    }
                }
                return value;
            }
            // Replaces the first provider whose Name equals the key, or appends when none does.
            // The stored value is not checked to have that Name, so setting ["a"] to an object
            // named "b" puts a "b" entry in place of "a".
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // An int argument selects the inherited List indexer, not this string indexer.
                    if (this[i].Name == name)
                    {
                        this[i] = value;
                        return;
                    }
                }

                // Reached only when no existing entry matched, so a setter call adds at most one
                // item.
                Add(value);
            }
        }

        internal CryptoProvidersSection(NXServerConfiguration rootConfig)
        {
            IEnumerable<NamedClassAssemblyObject> conList
                = from ConfigFrameworkSection.CryptoProviderElement elm in rootConfig.Security.Cryptography.CryptoProviders
                  select new NamedClassAssemblyObject(elm.Name, elm.ClassName, elm.AssemblyName);
            // AddRange runs the deferred query, casting each configuration element to
            // CryptoProviderElement.
            this.AddRange(conList);
        }

        /// <summary>
        /// Clears the configuration collection and re-adds one new element per list item in list
        /// order, so removals and reordering in this list are reflected.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            rootConfig.Security.Cryptography.CryptoProviders.Clear();
            foreach (NamedClassAssemblyObject elm in this)
            {
                ConfigFrameworkSection.CryptoProviderElement cpe = new ConfigFrameworkSection.CryptoProviderElement();
                cpe.Name = elm.Name;
                cpe.ClassName = elm.ClassName;
                cpe.AssemblyName = elm.AssemblyName;
                rootConfig.Security.Cryptography.CryptoProviders.Add(cpe);
            }
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }
    }

    /// <summary>
    /// セキュリティ関係設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]

    public class ConventionalEncryptionSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("暗号化の有効・無効を設定します。")]
        public bool IsValid { get; set; }

        [Category("NXServerConfiguration"), Description("使用する暗号化プロバイダ名を設定します。")]
        public string CryptoProviderName { get; set; }

        internal ConventionalEncryptionSection(NXServerConfiguration rootConfig)
        {
            this.IsValid = rootConfig.Security.Cryptography.ConventionalEncryption.IsValid;
            this.CryptoProviderName = rootConfig.Security.Cryptography.ConventionalEncryption.CryptoProviderName;
        }

        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            rootConfig.Security.Cryptography.ConventionalEncryption.IsValid = this.IsValid;
            rootConfig.Security.Cryptography.ConventionalEncryption.CryptoProviderName = this.CryptoProviderName;
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            // For CryptoProviderName "P1" with IsValid true this yields "P1:True". A null name
            // gives ":True", because concatenation treats null as empty.
            return this.CryptoProviderName + ":" + this.IsValid.ToString();
        }
    }
}
