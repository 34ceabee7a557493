/*
 * Presents the framework-communication and logging parts of an NXServerConfiguration as editable
 * objects whose properties carry System.ComponentModel category and description attributes. Each
 * section's constructor copies values out of the root configuration, and its SetConfiguration
 * writes them back into the same root. Parent sections build their child sections in their
 * constructors and delegate SetConfiguration to them, so one call on a parent pushes the whole
 * subtree back. List-valued settings are written back by clearing the configuration collection and
 * rebuilding it from the current lists. Only FrameworkCommunicationSection gives a non-null key
 * string; the other sections here return null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIDARO.NX.Framework.WebService.Configuration;
using ConfigFrameworkSection = PRIDARO.NX.Framework.WebService.Configuration.FrameworkSection;

namespace PRIDARO.NX.Management.Tools.Configuration.Sections
{

    /// <summary>
    /// 枠組み関連設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class FrameworkSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("通信設定します。")]
        public FrameworkCommunicationSection FrameworkCommunication { get; set; }

        /// <summary>
        /// Builds the single child section from the same root, so the communication settings are
        /// read at construction time rather than on first access.
        /// </summary>
        internal FrameworkSection(NXServerConfiguration rootConfig)
        {
            FrameworkCommunication = new FrameworkCommunicationSection(rootConfig);
        }

        /// <summary>
        /// Holds no values of its own; the write-back is entirely the child's.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            ((INXConfigSection)FrameworkCommunication).SetConfiguration(rootConfig);
        }

        /// <summary>
        /// Has no key property, so null is returned.
        /// </summary>
        string INXConfigSection.GetKeyPropertyString()
        {
            return null;
        }
    }

    /// <summary>
    /// 枠組み関連設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class FrameworkCommunicationSection : INXConfigSection
    {
        /// <summary>
        /// DefaultValue only tells designers which value counts as the default; it does not
        /// initialise the property, which the constructor takes from the configuration instead.
        /// </summary>
        [Category("NXServerConfiguration"), DefaultValue("default"), Description("既定で使用するインスペクターを設定します。")]
        public string DefaultSettings{ get; set; }

        [Category("NXServerConfiguration"), Description("通信設定を設定します。")]
        public List<CommunicationSettingObject> CommunicationSettings { get; set; }

        /// <summary>
        /// Takes a snapshot of the configuration: the default name plus one
        /// CommunicationSettingObject per configured communication element. Later edits to these
        /// objects do not reach the configuration until SetConfiguration is called.
        /// </summary>
        internal FrameworkCommunicationSection(NXServerConfiguration rootConfig)
        {
            ConfigFrameworkSection.FrameworkCommunicationElement fce = rootConfig.Framework.FrameworkCommunication;
            this.DefaultSettings = fce.DefaultSettings;

            this.CommunicationSettings = new List<CommunicationSettingObject>();
            // Declaring the element type in foreach casts each item of the collection, so an item
            // of another type throws InvalidCastException.
            foreach (ConfigFrameworkSection.CommunicationSettingElement conf in fce.FrameworkCommunications)
            {

                CommunicationSettingObject cso = new CommunicationSettingObject();
                // A typed range variable in a query makes LINQ call Cast on the source. The query
                // is deferred and only runs at the ToList calls below, still inside this loop
                // iteration.
                IEnumerable<InspectorObject> disps
                    = (from ConfigFrameworkSection.DispatchMessageInspectorElement elm in conf.DispatchMessageInspectors
                       select new InspectorObject(elm.Order, elm.ClassName, elm.AssemblyName));
                IEnumerable<InspectorObject> params_ = (from ConfigFrameworkSection.ParameterInspectorElement elm in conf.ParameterInspectors
                                                   select new InspectorObject(elm.Order, elm.ClassName, elm.AssemblyName));
                IEnumerable<InspectorObject> errors
                    = (from ConfigFrameworkSection.ErrorHandlerElement elm in conf.ErrorHandlers
                       select new InspectorObject(elm.Order, elm.ClassName, elm.AssemblyName));


                // The three inspector kinds all map to the same InspectorObject shape (order,
                // class name, assembly name). Their list order follows the configuration's
                // enumeration order.
                cso.Name = conf.Name;
                cso.DispatchMessageInspectors = disps.ToList();
                cso.ParameterInspectors = params_.ToList();
                cso.ErrorHandlers = errors.ToList();
                // Settings are added in configuration order, so list index i matches the i-th
                // configured element.
                this.CommunicationSettings.Add(cso);

            }
        }

        /// <summary>
        /// Rebuilds the configuration's communication list from the current objects.
        /// CommunicationSettings and each object's three inspector lists must be non-null, because
        /// foreach over a null list throws.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            ConfigFrameworkSection.FrameworkCommunicationElement fce = rootConfig.Framework.FrameworkCommunication;
            fce.DefaultSettings = this.DefaultSettings;
            // Clearing first makes entries removed from the list disappear from the configuration.
            // It also stops an entry from being added a second time when this method runs more
            // than once.
            fce.FrameworkCommunications.Clear();
            foreach (CommunicationSettingObject cso in this.CommunicationSettings)
            {
                
                // Fresh elements are created rather than edited in place, since the collection was
                // just cleared.
                ConfigFrameworkSection.CommunicationSettingElement conf = new ConfigFrameworkSection.CommunicationSettingElement();
                conf.Name = cso.Name;
                foreach (InspectorObject item in cso.DispatchMessageInspectors)
                {
                    ConfigFrameworkSection.DispatchMessageInspectorElement elm = new ConfigFrameworkSection.DispatchMessageInspectorElement();
                    // Order is copied as a value and nothing is sorted here. An item with Order 2
                    // that comes before one with Order 1 in the list is added first and keeps
                    // Order 2.
                    elm.Order = item.Order;
                    elm.ClassName = item.ClassName;
                    elm.AssemblyName = item.AssemblyName;
                    conf.DispatchMessageInspectors.Add(elm);
                }
                foreach (InspectorObject item in cso.ParameterInspectors)
                {
                    ConfigFrameworkSection.ParameterInspectorElement elm = new ConfigFrameworkSection.ParameterInspectorElement();
                    elm.Order = item.Order;
                    elm.ClassName = item.ClassName;
                    elm.AssemblyName = item.AssemblyName;
                    conf.ParameterInspectors.Add(elm);
                }
                foreach (InspectorObject item in cso.ErrorHandlers)
                {
                    ConfigFrameworkSection.ErrorHandlerElement elm = new ConfigFrameworkSection.ErrorHandlerElement();
                    elm.Order = item.Order;
                    elm.ClassName = item.ClassName;
                    elm.AssemblyName = item.AssemblyName;
                    conf.ErrorHandlers.Add(elm);
                }

                // The element is added only after its three inspector collections are filled, so
                // each added element is complete.
                fce.FrameworkCommunications.Add(conf);

            }
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            // The key is the default settings name as it is, so it is null if DefaultSettings was
            // cleared.
            return this.DefaultSettings;
        }
    }


    /// <summary>
    /// ログ出力に関する設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class LoggingSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("ログカテゴリーソースを設定します。")]
        public List<LogCategorySourceObject> LogCategorySource { get; set; }

        [Category("NXServerConfiguration"), Description("既定のログ設定を設定します。")]
        public DefaultLogCategorySection DefaultLogCategory { get; set; }

        /// <summary>
        /// Snapshots the log category sources and builds the default log category subtree from the
        /// same root.
        /// </summary>
        internal LoggingSection(NXServerConfiguration rootConfig)
        {
            IEnumerable<LogCategorySourceObject> logCategorySourceList
                = from ConfigFrameworkSection.LogCategorySourceElement elm in rootConfig.Logging.LogCategorySource
                  select new LogCategorySourceObject(elm.LogCategorySourceName, elm.LogCategoryList);
            // ToList runs the deferred query now, so later changes to the configuration collection
            // do not alter this list.
            LogCategorySource = logCategorySourceList.ToList();

            DefaultLogCategory = new DefaultLogCategorySection(rootConfig);
        }

        /// <summary>
        /// The category sources are rewritten before the default categories. Each part writes a
        /// different part of Logging, so the order between them does not change the result.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            // Clearing then re-adding mirrors the list exactly, so removed sources vanish and
            // repeated calls add no duplicates.
            rootConfig.Logging.LogCategorySource.Clear();
            foreach (LogCategorySourceObject lso in LogCategorySource)
            {
                ConfigFrameworkSection.LogCategorySourceElement lcs = new ConfigFrameworkSection.LogCategorySourceElement();
                lcs.LogCategorySourceName = lso.LogCategorySourceName;
                lcs.LogCategoryList = lso.LogCategoryList;

                rootConfig.Logging.LogCategorySource.Add(lcs);
            }

            ((INXConfigSection)DefaultLogCategory).SetConfiguration(rootConfig);
        }
        string INXConfigSection.GetKeyPropertyString()
        {
            // Has no key property, so null is returned.
            return null;
        }

    }

    /// <summary>
    /// 既定のログ設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class DefaultLogCategorySection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("APIログの出力設定をします。")]
        public ApiLogSection ApiLog { get; set; }

        [Category("NXServerConfiguration"), Description("例外ログの出力設定をします。")]
        public ExceptionLogSection ExceptionLog { get; set; }


        [Category("NXServerConfiguration"), Description("Frameworkログの出力設定をします。")]
        public FrameworkLogSection FrameworkLog { get; set; }

        /// <summary>
        /// Builds the three log kinds from the root. Construction order does not matter, because
        /// each reads its own sub-element of DefaultLogCategory.
        /// </summary>
        internal DefaultLogCategorySection(NXServerConfiguration rootConfig)
        {

            this.ApiLog = new ApiLogSection(rootConfig);

            // フレームワークログ
            FrameworkLog = new FrameworkLogSection(rootConfig);

            this.ExceptionLog = new ExceptionLogSection(rootConfig);

        }

        /// <summary>
        /// Each child writes only its own element of Logging.DefaultLogCategory, so this order
        /// differs from construction order without effect.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            ((INXConfigSection)this.ApiLog).SetConfiguration(rootConfig);
            ((INXConfigSection)this.ExceptionLog).SetConfiguration(rootConfig);
            ((INXConfigSection)this.FrameworkLog).SetConfiguration(rootConfig);
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            // Has no key property, so null is returned.
            return null;
        }
    }

    /// <summary>
    /// APIログ設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class ApiLogSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("トレースログの出力設定をします。")]
        public DefaultLogObject Trace { get; set; }

        [Category("NXServerConfiguration"), Description("デバッグログの出力設定をします。")]
        public DefaultLogObject Debug { get; set; }

        [Category("NXServerConfiguration"), Description("情報ログの出力設定をします。")]
        public DefaultLogObject Info { get; set; }

        [Category("NXServerConfiguration"), Description("警告ログの出力設定をします。")]
        public DefaultLogObject Warning { get; set; }

        [Category("NXServerConfiguration"), Description("エラーログの出力設定をします。")]
        public DefaultLogObject Error { get; set; }

        /// <summary>
        /// The five level objects are created before any copying, because the assignments below
        /// write into their properties and would throw on a null object.
        /// </summary>
        internal ApiLogSection(NXServerConfiguration rootConfig)
        {
            Trace = new DefaultLogObject();
            Debug = new DefaultLogObject();
            Info = new DefaultLogObject();
            Warning = new DefaultLogObject();
            Error = new DefaultLogObject();

            // Reads the element once and copies both TraceEventType and IsServerValid for every
            // level, Trace through Error.
            ConfigFrameworkSection.ApiLogElement apiLogConf = rootConfig.Logging.DefaultLogCategory.ApiLog;

            this.Trace.TraceEventType = apiLogConf.Trace.TraceEventType;
            this.Trace.IsServerValid = apiLogConf.Trace.IsServerValid;

            this.Info.TraceEventType = apiLogConf.Info.TraceEventType;
            this.Info.IsServerValid = apiLogConf.Info.IsServerValid;

            this.Debug.TraceEventType = apiLogConf.Debug.TraceEventType;
            this.Debug.IsServerValid = apiLogConf.Debug.IsServerValid;

            this.Warning.TraceEventType = apiLogConf.Warning.TraceEventType;
            this.Warning.IsServerValid = apiLogConf.Warning.IsServerValid;

            this.Error.TraceEventType = apiLogConf.Error.TraceEventType;
            this.Error.IsServerValid = apiLogConf.Error.IsServerValid;

        }

        /// <summary>
        /// Mirrors the constructor field by field. Each level is a separate element, so the changed
        /// order of assignments does not matter.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            ConfigFrameworkSection.ApiLogElement apiConf = rootConfig.Logging.DefaultLogCategory.ApiLog;

            apiConf.Trace.TraceEventType = this.Trace.TraceEventType;
            apiConf.Trace.IsServerValid = this.Trace.IsServerValid;

            apiConf.Info.TraceEventType = this.Info.TraceEventType;
            apiConf.Info.IsServerValid = this.Info.IsServerValid;

            apiConf.Debug.TraceEventType = this.Debug.TraceEventType;
            apiConf.Debug.IsServerValid = this.Debug.IsServerValid;

            apiConf.Error.TraceEventType = this.Error.TraceEventType;
            apiConf.Error.IsServerValid = this.Error.IsServerValid;

            apiConf.Warning.TraceEventType = this.Warning.TraceEventType;
            apiConf.Warning.IsServerValid = this.Warning.IsServerValid;
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            // Has no key property, so null is returned.
            return null;
        }
    }

    /// <summary>
    /// 例外ログ設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class ExceptionLogSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("警告例外ログの出力設定をします。")]
        public DefaultLogObject WarningException { get; set; }

        [Category("NXServerConfiguration"), Description("エラー例外ログの出力設定をします。")]
        public DefaultLogObject ErrorException { get; set; }

        [Category("NXServerConfiguration"), Description("致命的エラー例外ログの出力設定をします。")]
        public DefaultLogObject FatalException { get; set; }

        /// <summary>
        /// Creates the three exception-level objects first, then copies both fields of each from
        /// the exception log element.
        /// </summary>
        internal ExceptionLogSection(NXServerConfiguration rootConfig)
        {
            this.WarningException = new DefaultLogObject();
            this.ErrorException = new DefaultLogObject();
            this.FatalException = new DefaultLogObject();

            ConfigFrameworkSection.ExceptionLogElement exConfig = rootConfig.Logging.DefaultLogCategory.ExceptionLog;

            this.WarningException.TraceEventType = exConfig.WarningException.TraceEventType;
            this.WarningException.IsServerValid = exConfig.WarningException.IsServerValid;

            this.ErrorException.TraceEventType = exConfig.ErrorException.TraceEventType;
            this.ErrorException.IsServerValid = exConfig.ErrorException.IsServerValid;

            this.FatalException.TraceEventType = exConfig.FatalException.TraceEventType;
            this.FatalException.IsServerValid = exConfig.FatalException.IsServerValid;

        }

        /// <summary>
        /// Writes back both fields of all three levels, so a load followed by a save without edits
        /// leaves these values unchanged.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration rootConfig)
        {
            ConfigFrameworkSection.ExceptionLogElement exConfig = rootConfig.Logging.DefaultLogCategory.ExceptionLog;

            exConfig.WarningException.TraceEventType = this.WarningException.TraceEventType;
            exConfig.WarningException.IsServerValid = this.WarningException.IsServerValid;

            exConfig.FatalException.TraceEventType = this.FatalException.TraceEventType;
            exConfig.FatalException.IsServerValid = this.FatalException.IsServerValid;

            exConfig.ErrorException.TraceEventType = this.ErrorException.TraceEventType;
            exConfig.ErrorException.IsServerValid = this.ErrorException.IsServerValid;
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            // Has no key property, so null is returned.
            return null;
        }
    }

    /// <summary>
    /// Frameworkログ設定クラス。
    /// </summary>
    [TypeConverter(typeof(NXConfigTypeConverter))]
    public class FrameworkLogSection : INXConfigSection
    {
        [Category("NXServerConfiguration"), Description("フレームワークトレースログの出力設定をします。")]
        public DefaultLogObject FrameworkTrace { get; set; }

        /// <summary>
        /// IsServerValidの設定は無視されます。
        /// </summary>
        [Category("NXServerConfiguration"), Description("通信トレースログの出力設定をします。IsServerValidの設定は反映されません。")]
        public DefaultLogObject CommunicationTrace { get; set; }

        [Category("NXServerConfiguration"), Description("Soap Faultログの出力設定をします。")]
        public DefaultLogObject SoapFault { get; set; }

        [Category("NXServerConfiguration"), Description("SQLトレースログの出力設定をします。")]
        public DefaultLogObject SqlTrace { get; set; }

        /// <summary>
        /// IsServerValidの設定は無視されます。
        /// </summary>
        [Category("NXServerConfiguration"), Description("認証ログの出力設定をします。IsServerValidの設定は反映されません。")]
        public DefaultLogObject AuthenticationTrace { get; set; }

        /// <summary>
        /// IsServerValidの設定は無視されます。
        /// </summary>
        [Category("NXServerConfiguration"), Description("画面起動ログの出力設定をします。IsServerValidの設定は反映されません。")]
        public DefaultLogObject PageEventTrace { get; set; }

        /// <summary>
        /// For CommunicationTrace, AuthenticationTrace and PageEventTrace only TraceEventType is
        /// copied. Their IsServerValid keeps whatever a new DefaultLogObject holds and does not
        /// reflect the configuration.
        /// </summary>
        internal FrameworkLogSection(NXServerConfiguration fwConf)
        {
            this.FrameworkTrace = new DefaultLogObject();
            this.CommunicationTrace = new DefaultLogObject();
            this.SoapFault = new DefaultLogObject();
            this.SqlTrace = new DefaultLogObject();
            this.AuthenticationTrace = new DefaultLogObject();
            this.PageEventTrace = new DefaultLogObject();


            ConfigFrameworkSection.FrameworkLogElement fwLog = fwConf.Logging.DefaultLogCategory.FrameworkLog;

            this.FrameworkTrace.TraceEventType = fwLog.FrameworkTrace.TraceEventType;
            this.FrameworkTrace.IsServerValid = fwLog.FrameworkTrace.IsServerValid;

            // IsServerValid is deliberately not read here, matching the property's documented
            // behaviour.
            this.CommunicationTrace.TraceEventType = fwLog.CommunicationTrace.TraceEventType;

            this.SoapFault.TraceEventType = fwLog.SoapFault.TraceEventType;
            this.SoapFault.IsServerValid = fwLog.SoapFault.IsServerValid;

            this.SqlTrace.TraceEventType = fwLog.SqlTrace.TraceEventType;
            this.SqlTrace.IsServerValid = fwLog.SqlTrace.IsServerValid;

            this.AuthenticationTrace.TraceEventType = fwLog.AuthenticationTrace.TraceEventType;

            this.PageEventTrace.TraceEventType = fwLog.PageEventTrace.TraceEventType;

        }

        /// <summary>
        /// The three trace kinds that skip IsServerValid only write TraceEventType, so the
        /// configuration element keeps its existing IsServerValid value after a save.
        /// </summary>
        void INXConfigSection.SetConfiguration(NXServerConfiguration fwConf)
        {
            ConfigFrameworkSection.FrameworkLogElement fwLog = fwConf.Logging.DefaultLogCategory.FrameworkLog;

            fwLog.FrameworkTrace.TraceEventType = this.FrameworkTrace.TraceEventType;
            fwLog.FrameworkTrace.IsServerValid = this.FrameworkTrace.IsServerValid;
            fwLog.PageEventTrace.TraceEventType = this.PageEventTrace.TraceEventType;
            fwLog.AuthenticationTrace.TraceEventType = this.AuthenticationTrace.TraceEventType;

            fwLog.SqlTrace.TraceEventType = this.SqlTrace.TraceEventType;
            fwLog.SqlTrace.IsServerValid = this.SqlTrace.IsServerValid;

            // Only TraceEventType is written for CommunicationTrace. The same holds for the
            // PageEventTrace and AuthenticationTrace lines above.
            fwLog.CommunicationTrace.TraceEventType = this.CommunicationTrace.TraceEventType;

            fwLog.SoapFault.TraceEventType = this.SoapFault.TraceEventType;
            fwLog.SoapFault.IsServerValid = this.SoapFault.IsServerValid;
        }

        string INXConfigSection.GetKeyPropertyString()
        {
            // Has no key property, so null is returned.
            return null;
        }
    }
}
