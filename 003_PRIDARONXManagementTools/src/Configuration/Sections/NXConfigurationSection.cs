/*
 * Editable copies of the server configuration section, annotated with the Category, Description
 * and DefaultValue attributes that designer-style property editors read. Each section class copies
 * values out of an NXServerConfiguration in its internal constructor. Each one writes them back
 * through an explicit INXConfigSection.SetConfiguration: parent sections delegate to their child
 * sections, and list sections clear the target configuration collection, then add one new element
 * per list item in list order. The ...Object classes are plain value holders whose ToString gives
 * their display text. NXConfigTypeConverter lets these objects expand in an editor and shows a
 * section's key string, or its class name, as the collapsed text.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

using PRIDARO.NX.Management.Tools.Properties;
using PRIDARO.NX.Framework.WebService.Configuration;
using PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection;

namespace PRIDARO.NX.Management.Tools.Configuration.Sections
{
    /// <summary>
    /// Makes the annotated objects expandable and picks their one-line display text.
    /// </summary>
    public class NXConfigTypeConverter : ExpandableObjectConverter
    {

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType is INXConfigSection || destinationType is INXConfigObject)
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
            object value, Type destinationType)
        {
            // A section shows its key property string when that is non-null, otherwise its class
            // name. Any other value falls through to the base converter, which for a string
            // destination uses ToString.
            var section = value as INXConfigSection;
            if (section != null)
            {
                // GetKeyPropertyString is called twice; the first call serves only as the null
                // check.
                if (section.GetKeyPropertyString() != null)
                {
                    return section.GetKeyPropertyString();
                }
                // This covers sections whose key string is null, such as CommonSection or
                // DatabaseSection, which therefore display as "CommonSection" or
                // "DatabaseSection".
                return value.GetType().Name;
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }

    /// <summary>
    /// Holds a name and three inspector lists.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class CommunicationSettingObject : INXConfigObject
    {
        [Category("NXServerConfiguration")]
        public string Name { get; set; }

        [Category("NXServerConfiguration")]
        public List<InspectorObject> DispatchMessageInspectors { get; set; }

        [Category("NXServerConfiguration")]
        public List<InspectorObject> ParameterInspectors { get; set; }

        [Category("NXServerConfiguration")]
        public List<InspectorObject> ErrorHandlers { get; set; }

        public CommunicationSettingObject()
        {
            // The lists are created here, so they are non-null right after construction, even
            // though the setters can later replace them with null.
            this.DispatchMessageInspectors = new List<InspectorObject>();
            this.ParameterInspectors = new List<InspectorObject>();
            this.ErrorHandlers = new List<InspectorObject>();
        }

        public override string ToString()
        {
            return Name;
        }

    }

    /// <summary>
    /// A class name and assembly name pair. The internal constructor is used when copying from the
    /// configuration; the public one leaves both properties null.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class ClassAssemblyObject : INXConfigObject
    {
        [Category("NXServerConfiguration"), Description("クラスの完全名を設定します。")]
        public string ClassName { get; set; }

        [Category("NXServerConfiguration"), Description("クラスが含まれるアセンブリ名を設定します。")]
        public string AssemblyName { get; set; }

        internal ClassAssemblyObject(string className, string assemblyName)
        {
            this.ClassName = className;
            this.AssemblyName = assemblyName;
        }

        public ClassAssemblyObject()
        {
        }

        public override string ToString()
        {
            // For example, ClassName "A.B" and AssemblyName "C" give "A.B C". A null part becomes
            // an empty string.
            return ClassName + " " + AssemblyName;
        }
    }

    /// <summary>
    /// Adds a Name to the class/assembly pair. The provider list sections look items up by this
    /// Name.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class NamedClassAssemblyObject : ClassAssemblyObject, INXConfigObject
    {
        [Category("NXServerConfiguration"), Description("名前を設定します。")]
        public string Name { get; set; }

        internal NamedClassAssemblyObject(string name, string className, string assemblyName)
            : base(className, assemblyName)
        {
            this.Name = name;
        }

        public NamedClassAssemblyObject()
        {
        }

        public override string ToString()
        {
            // Overrides the base form, so only the name is shown and the class and assembly are
            // not.
            return Name;
        }
    }

    /// <summary>
    /// Groups one SQL resource for Oracle and one for SQL Server under a single name.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class SqlResourceSettingObject : INXConfigObject
    {
        [Category("NXServerConfiguration"), Description("SQLリソース設定名を設定します。"), DefaultValue("default")]
        public string Name { get; set; }

        [Category("NXServerConfiguration"), Description("Oracleで使用するSQLリソースを設定します。")]
        public SqlResourceObject SqlResourceForOracle { get; set; }

        [Category("NXServerConfiguration"), Description("SQL Serverで使用するSQLリソースを設定します。")]
        public SqlResourceObject SqlResourceForSqlServer { get; set; }

        public SqlResourceSettingObject()
        {
            // Both nested objects are created here, so their ResourceName and AssemblyName can be
            // set without a null check.
            SqlResourceForOracle = new SqlResourceObject();
            SqlResourceForSqlServer = new SqlResourceObject();
        }

        public SqlResourceSettingObject(string name, string resourceForOracle, string assemblyForOracle,
            string resourceForSqlServer, string assemblyForSqlServer)
        {
            this.Name = name;
            // Used by DatabaseSection when copying from configuration; each database kind gets its
            // own SqlResourceObject.
            this.SqlResourceForOracle = new SqlResourceObject(resourceForOracle, assemblyForOracle);
            this.SqlResourceForSqlServer = new SqlResourceObject(resourceForSqlServer, assemblyForSqlServer);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class SqlResourceObject : INXConfigObject
    {
        [Category("NXServerConfiguration"), Description("リソースの完全名を設定します。")]
        public string ResourceName { get; set; }

        [Category("NXServerConfiguration"), Description("リソースが含まれるアセンブリ名を設定します。")]
        public string AssemblyName { get; set; }

        public SqlResourceObject()
        {
        }

        /// <summary>
        /// The parameter shares the property's name, so `this.` is what separates the property from
        /// the parameter.
        /// </summary>
        public SqlResourceObject(string resourceName, string AssemblyName)
        {
            this.ResourceName = resourceName;
            this.AssemblyName = AssemblyName;
        }

        public override string ToString()
        {
            return ResourceName;
        }
    }

    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class ConnectionObject : INXConfigObject
    {

        /// <summary>
        /// The DefaultValue attributes in this class only tell designers which value counts as the
        /// default. No constructor assigns them, so a parameterless ConnectionObject starts with
        /// all three properties null.
        /// </summary>
        [Category("NXServerConfiguration"), Description("任意の接続名を設定します。"), DefaultValue("DefaultConnection")]
        public string ConnectionName { get; set; }

        [Category("NXServerConfiguration"), Description("DB接続のデータプロバイダ名を設定します。ここではSystem.Data.OracleClientまたはSystem.Data.SqlClientのみ設定できます。"), DefaultValue("System.Data.SqlClient")]
        public string DataProvider { get; set; }

        [Category("NXServerConfiguration"), Description("接続文字列を設定します。")]
        public string ConnectionString { get; set; }

        /// <summary>
        /// Takes the three values in the same order as the ConnectionElement fields copied in
        /// ConnectionsSection.
        /// </summary>
        internal ConnectionObject(string connectionName, string dataProvider, string connectionString)
        {
            this.ConnectionName = connectionName;
            this.DataProvider = dataProvider;
            this.ConnectionString = connectionString;
        }

        public ConnectionObject()
        {
        }

        public override string ToString()
        {
            return ConnectionName;
        }

    }

    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class LogCategorySourceObject : INXConfigObject
    {
        [Category("NXServerConfiguration")]
        public string LogCategorySourceName { get; set; }

        [Category("NXServerConfiguration")]
        public string LogCategoryList { get; set; }

        /// <summary>
        /// Stores the source name and the category list exactly as given. The list is kept as one
        /// string and is not split.
        /// </summary>
        public LogCategorySourceObject(string sourceName, string list)
        {
            this.LogCategorySourceName = sourceName;
            this.LogCategoryList = list;
        }

        public LogCategorySourceObject()
        {
        }

        public override string ToString()
        {
            return LogCategorySourceName;
        }
    }

    /// <summary>
    /// There is no constructor, so properties start at their type defaults (IsServerValid is
    /// false), not at the values named in DefaultValue.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class DefaultLogObject : INXConfigObject
    {
        [Category("NXServerConfiguration"), Description("トレースイベントタイプを設定します。"), DefaultValue(System.Diagnostics.TraceEventType.Information)]
        public System.Diagnostics.TraceEventType TraceEventType { get; set; }

        [Category("NXServerConfiguration"), Description("ログの出力可否を設定します。"), DefaultValue(true)]
        public bool IsServerValid { get; set; }

        public override string ToString()
        {
            // For example, Information and true give "Information:True".
            return TraceEventType.ToString() + ":" + IsServerValid.ToString();
        }
    }

    /// <summary>
    /// Adds an execution Order to the class/assembly pair. The constructor passes the pair on to
    /// ClassAssemblyObject.
    /// </summary>
    public class InspectorObject : ClassAssemblyObject, INXConfigObject
    {
        [Category("NXServerConfiguration"), Description("実行順序を設定します。")]
        public int Order { get; set; }

        public InspectorObject()
        {
        }

        public InspectorObject(int order, string className, string assemblyName)
            : base(className, assemblyName)
        {
            this.Order = order;
        }

        public override string ToString()
        {
            // For example, Order 2 with ClassName "X" gives "2 X"; the assembly name is not shown.
            return Order.ToString() + " " + ClassName;
        }

    }

    /// <summary>
    /// Top of the common settings: the extended configuration provider plus the print and
    /// route-search subsections.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class CommonSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("拡張設定情報プロバイダを設定します。")]
        public ClassAssemblyObject ExtendedConfigurationProviderClass { get; set; }

        [Category("NXServerConfiguration"), Description("プリントエンジンを設定します。")]
        public PrintSettingSection PrintSetting { get; set; }

        [Category("NXServerConfiguration"), Description("ルート検索を設定します。")]
        public RouteSearchSettingSection RouteSearchSetting { get; set; }

        #region コンストラクタ
        /// <summary>
        /// クラス初期化。
        /// </summary>
        /// <param name="rootConfig">サーバー設定セクション</param>
        internal CommonSection(NXServerConfiguration rootConfig)
        {
            this.PrintSetting = new PrintSettingSection(rootConfig);
            this.RouteSearchSetting = new RouteSearchSettingSection(rootConfig);
            // The two strings are copied into a new object, so edits do not reach rootConfig until
            // SetConfiguration runs.
            this.ExtendedConfigurationProviderClass = new ClassAssemblyObject(rootConfig.Common.ExtendedConfigurationProviderClass.ClassName,
                                                                        rootConfig.Common.ExtendedConfigurationProviderClass.AssemblyName);
        }
        #endregion

        #region INXConfigSectionの実装

        /// <summary>
        /// Writes the provider class first, then hands off to the two child sections. Each child
        /// writes only its own part of rootConfig.Common.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            rootConfig.Common.ExtendedConfigurationProviderClass.ClassName = this.ExtendedConfigurationProviderClass.ClassName;
            rootConfig.Common.ExtendedConfigurationProviderClass.AssemblyName = this.ExtendedConfigurationProviderClass.AssemblyName;
            ((INXConfigSection)this.PrintSetting).SetConfiguration(rootConfig);
            ((INXConfigSection)this.RouteSearchSetting).SetConfiguration(rootConfig);
        }

        /// <summary>
        /// Null here makes the converter show the class name.
        /// </summary>
        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Pairs the name of the default print provider with the full provider list.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class PrintSettingSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("既定で使用するプリントエンジンプロバイダを設定します。")]
        public string DefaultSettings { get; set; }

        [Category("NXServerConfiguration"), Description("プリントエンジンプロバイダを設定します。")]
        public PrintEngineProvidersSection PrintEngineProviders { get; set; }

        #region コンストラクタ
        /// <summary>
        /// クラス初期化。
        /// </summary>
        /// <param name="rootConfig">サーバー設定セクション</param>
        internal PrintSettingSection(NXServerConfiguration rootConfig)
        {
            // Both values come from rootConfig.Common.PrintEngineProviders: the list from its
            // collection, the default from its DefaultSettings.
            this.PrintEngineProviders = new PrintEngineProvidersSection(rootConfig);
            this.DefaultSettings = rootConfig.Common.PrintEngineProviders.DefaultSettings;
        }
        #endregion

        #region INXConfigSectionの実装

        /// <summary>
        /// The default name is written as-is; nothing checks that a provider with that name exists
        /// in the list.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            rootConfig.Common.PrintEngineProviders.DefaultSettings = this.DefaultSettings;
            ((INXConfigSection)this.PrintEngineProviders).SetConfiguration(rootConfig);
        }

        /// <summary>
        /// The default provider name doubles as the collapsed display text.
        /// </summary>
        string INXConfigSection.GetKeyPropertyString()
        {
            return this.DefaultSettings;
        }

        #endregion
    }

    /// <summary>
    /// The print provider list, with an extra indexer keyed by provider Name.
    /// </summary>
    public class PrintEngineProvidersSection : List<NamedClassAssemblyObject>, INXConfigSection
    {

        /// <summary>
        /// The getter returns the first item whose Name matches, or null if none does. The setter
        /// replaces the first match in place, or appends. For example, with [a, b], setting
        /// this["b"] = x gives [a, x], and setting this["c"] = y gives [a, x, y]. The setter does
        /// not check that value.Name equals name.
        /// </summary>
        public NamedClassAssemblyObject this[string name]
        {
            get
            {
                NamedClassAssemblyObject result = null;
                foreach (NamedClassAssemblyObject elm in this)
                {
                    if (elm.Name == name)
                    {
                        result = elm;
                        break;
                    }
                }
                return result;
            }
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // The int indexer here is List's own, not the string indexer above.
                    if (this[i].Name == name)
                    {
                        this[i] = value;
                        return;
                    }
                }
                this.Add(value);
            }
        }

        #region コンストラクタ
        /// <summary>
        /// クラス初期化。
        /// </summary>
        /// <param name="rootConfig">サーバー設定セクション</param>
        internal PrintEngineProvidersSection(NXServerConfiguration rootConfig)
        {
            // Cast throws InvalidCastException for any element that is not a
            // PrintEngineProviderElement. The Select runs lazily, when AddRange enumerates it.
            IEnumerable<NamedClassAssemblyObject> listResult
                = rootConfig.Common.PrintEngineProviders.PrintEngineProviders
                                .Cast<PrintEngineProviderElement>()
                                .Select(elm => new NamedClassAssemblyObject(elm.Name, elm.ClassName, elm.AssemblyName));

            this.AddRange(listResult);
        }

        #region INXConfigSectionの実装

        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            // Clear-then-add makes the list authoritative: removed items disappear from the file,
            // and the list order becomes the collection order.
            rootConfig.Common.PrintEngineProviders.PrintEngineProviders.Clear();
            foreach (var elm in this)
            {
                // A fresh element is made per item, so the configuration collection holds no
                // references to the editable objects.
                var newElm = new PrintEngineProviderElement();
                newElm.ClassName = elm.ClassName;
                newElm.Name = elm.Name;
                newElm.AssemblyName = elm.AssemblyName;
                rootConfig.Common.PrintEngineProviders.PrintEngineProviders.Add(newElm);
            }

        }

        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Same shape as PrintSettingSection, but reading and writing
    /// rootConfig.Common.RouteSearchEngineProviders.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class RouteSearchSettingSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("既定で使用するルート検索エンジンプロバイダを設定します。")]
        public string DefaultSettings { get; set; }

        [Category("NXServerConfiguration"), Description("ルート検索エンジンプロバイダを設定します。")]
        public RouteSearchEngineProvidersSection RouteSearchEngineProviders { get; set; }

        #region コンストラクタ
        /// <summary>
        /// クラス初期化。
        /// </summary>
        /// <param name="rootConfig">サーバー設定セクション</param>
        internal RouteSearchSettingSection(NXServerConfiguration rootConfig)
        {
            this.RouteSearchEngineProviders = new RouteSearchEngineProvidersSection(rootConfig);
            this.DefaultSettings = rootConfig.Common.RouteSearchEngineProviders.DefaultSettings;
        }
        #endregion

        #region INXConfigSectionの実装

        /// <summary>
        /// The default name is written before the provider list is rebuilt by the child section.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            rootConfig.Common.RouteSearchEngineProviders.DefaultSettings = this.DefaultSettings;
            ((INXConfigSection)this.RouteSearchEngineProviders).SetConfiguration(rootConfig);
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            return this.DefaultSettings;
        }
        #endregion
    }

    /// <summary>
    /// The route-search provider list. Its indexer and round trip match
    /// PrintEngineProvidersSection.
    /// </summary>
    public class RouteSearchEngineProvidersSection : List<NamedClassAssemblyObject>, INXConfigSection
    {

        /// <summary>
        /// First-match lookup; the setter replaces in place or appends, as in
        /// PrintEngineProvidersSection.
        /// </summary>
        public NamedClassAssemblyObject this[string name]
        {
            get
            {
                NamedClassAssemblyObject result = null;
                foreach (NamedClassAssemblyObject elm in this)
                {
                    if (elm.Name == name)
                    {
                        result = elm;
                        break;
                    }
                }
                return result;
            }
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Name == name)
                    {
                        this[i] = value;
                        return;
                    }
                }
                this.Add(value);
            }
        }

        #region コンストラクタ
        /// <summary>
        /// クラス初期化。
        /// </summary>
        /// <param name="rootConfig">サーバー設定セクション</param>
        internal RouteSearchEngineProvidersSection(NXServerConfiguration rootConfig)
        {
            // Cast throws for any element that is not a RouteSearchEngineProviderElement.
            IEnumerable<NamedClassAssemblyObject> listResult
                = rootConfig.Common.RouteSearchEngineProviders.RouteSearchEngineProviders
                                .Cast<RouteSearchEngineProviderElement>()
                                .Select(elm => new NamedClassAssemblyObject(elm.Name, elm.ClassName, elm.AssemblyName));

            this.AddRange(listResult);
        }

        #region INXConfigSectionの実装

        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            // Rebuilds the collection from the list, so list order and removals carry through to
            // the configuration.
            rootConfig.Common.RouteSearchEngineProviders.RouteSearchEngineProviders.Clear();
            foreach (var elm in this)
            {
                var newElm = new RouteSearchEngineProviderElement();
                newElm.ClassName = elm.ClassName;
                newElm.Name = elm.Name;
                newElm.AssemblyName = elm.AssemblyName;
                rootConfig.Common.RouteSearchEngineProviders.RouteSearchEngineProviders.Add(newElm);
            }
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Groups the default connection, update retry settings, connection list and SQL resource
    /// settings of rootConfig.Database.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class DatabaseSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("既定の接続DB名を設定します。")]
        public DefaultDbConnectionSection DefaultDbConnection { get; set; }

        [Category("NXServerConfiguration"), Description("アップデートのリトライ設定します。")]
        public RetryOnUpdateSection RetryOnUpdate { get; set; }

        [Category("NXServerConfiguration"), Description("接続設定をします。")]
        public ConnectionsSection Connections { get; set; }

        [Category("NXServerConfiguration"), Description("SQLリソースを設定します。")]
        public List<SqlResourceSettingObject> SqlResourceSettings { get; set; }



        #region コンストラクタ
        /// <summary>
        /// クラス初期化。
        /// </summary>
        /// <param name="rootConfig">サーバー設定セクション</param>
        internal DatabaseSection(NXServerConfiguration rootConfig)
        {
            this.DefaultDbConnection = new DefaultDbConnectionSection(rootConfig);
            this.RetryOnUpdate = new RetryOnUpdateSection(rootConfig);
            this.Connections = new ConnectionsSection(rootConfig);

            // Each configuration element supplies its name plus four strings, taken from its two
            // nested resource elements.
            IEnumerable<SqlResourceSettingObject> listResult
                = rootConfig.Database.SqlResources
                                .Cast<SqlResourceSettingElement>()
                                .Select(elm => new SqlResourceSettingObject(elm.Name,
                                                    elm.SqlResourceForOracle.ResourceName, elm.SqlResourceForOracle.AssemblyName,
                                                    elm.SqlResourceForSqlServer.ResourceName, elm.SqlResourceForSqlServer.AssemblyName));

            // ToList runs the query once and stores an independent list that can be edited without
            // touching rootConfig.
            this.SqlResourceSettings = listResult.ToList();
        }

        #region INXConfigSectionの実装

        /// <summary>
        /// Writes in a fixed order: default connection name, retry settings, connections, and
        /// finally the SQL resources, which are rebuilt directly in this method.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            //デフォルトDbNameを保存
            ((INXConfigSection)this.DefaultDbConnection).SetConfiguration(rootConfig);
            //リトライ設定
            ((INXConfigSection)this.RetryOnUpdate).SetConfiguration(rootConfig);
            //DB接続設定
            ((INXConfigSection)this.Connections).SetConfiguration(rootConfig);

            //SQLリソースコレクションを設定。
            rootConfig.Database.SqlResources.Clear();
            // Each object becomes a new element with new nested elements for both database kinds.
            // This relies on both nested objects being non-null, as the constructors of
            // SqlResourceSettingObject leave them.
            foreach (SqlResourceSettingObject elm in this.SqlResourceSettings)
            {
                var newElm = new SqlResourceSettingElement();
                newElm.Name = elm.Name;

                newElm.SqlResourceForSqlServer = new SqlResourceForSqlServerElement();
                newElm.SqlResourceForSqlServer.ResourceName = elm.SqlResourceForSqlServer.ResourceName;
                newElm.SqlResourceForSqlServer.AssemblyName = elm.SqlResourceForSqlServer.AssemblyName;

                newElm.SqlResourceForOracle = new SqlResourceForOracleElement();
                newElm.SqlResourceForOracle.ResourceName = elm.SqlResourceForOracle.ResourceName;
                newElm.SqlResourceForOracle.AssemblyName = elm.SqlResourceForOracle.AssemblyName;

                rootConfig.Database.SqlResources.Add(newElm);
            }
        }

        /// <summary>
        /// Null, so the converter shows "DatabaseSection".
        /// </summary>
        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// The connection list, with an indexer keyed by ConnectionName instead of Name.
    /// </summary>
    public class ConnectionsSection : List<ConnectionObject>, INXConfigSection
    {

        /// <summary>
        /// The getter returns the first match or null. The setter replaces the first match or
        /// appends, as in the provider lists.
        /// </summary>
        public ConnectionObject this[string name]
        {
            get
            {
                ConnectionObject result = null;
                foreach (ConnectionObject elm in this)
                {
                    if (elm.ConnectionName == name)
                    {
                        result = elm;
                        break;
                    }
                }
                return result;
            }
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ConnectionName == name)
                    {
                        this[i] = value;
                        return;
                    }
                }
                this.Add(value);
            }
        }

        #region コンストラクタ
        /// <summary>
        /// クラス初期化。
        /// </summary>
        /// <param name="rootConfig">サーバー設定セクション</param>
        internal ConnectionsSection(NXServerConfiguration rootConfig)
        {

            // Cast throws for any element that is not a ConnectionElement.
            IEnumerable<ConnectionObject> listResult
                = rootConfig.Database.Connections
                                .Cast<ConnectionElement>()
                                .Select(elm => new ConnectionObject(elm.ConnectionName, elm.DataProvider, elm.ConnectionString));

            this.AddRange(listResult);
        }

        #region INXConfigSectionの実装

        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            // Clear-then-add: connections removed from the list are removed from the configuration
            // on write.
            rootConfig.Database.Connections.Clear();
            foreach (ConnectionObject elm in this)
            {
                var newElm = new ConnectionElement();
                newElm.ConnectionName = elm.ConnectionName;
                newElm.DataProvider = elm.DataProvider;
                newElm.ConnectionString = elm.ConnectionString;
                rootConfig.Database.Connections.Add(newElm);
            }
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Holds only the default connection name.
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class DefaultDbConnectionSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Browsable(true),
            Description("既定の接続DB名を設定します。"),
            DefaultValue("DefaultConnection")]
        public string ConnectionName { get; set; }

        #region コンストラクタ
        /// <summary>
        /// クラス初期化。
        /// </summary>
        /// <param name="rootConfig">サーバー設定セクション</param>
        internal DefaultDbConnectionSection(NXServerConfiguration rootConfig)
        {
            // The name is copied as-is; nothing checks it against the entries in
            // ConnectionsSection.
            this.ConnectionName = rootConfig.Database.DefaultConnection.ConnectionName;
        }

        #region INXConfigSectionの実装

        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            rootConfig.Database.DefaultConnection.ConnectionName = this.ConnectionName;
        }

        /// <summary>
        /// The connection name is the collapsed display text, e.g. "DefaultConnection".
        /// </summary>
        string INXConfigSection.GetKeyPropertyString()
        {
            return this.ConnectionName;
        }
        #endregion
        #endregion
    }
}
