/*
 * Each test works on its own copy of a sample NXServer.config, placed in a fresh temp folder that
 * is deleted afterwards. It loads the copy through NXConfigurationController and reads either the
 * flat key-value sections or the typed ServerSection tree, then edits, saves with Save or SaveAs,
 * and reloads through a new controller to see what actually reached the disk. The last test checks
 * the short strings NXConfigTypeConverter shows for section objects. Every expected value (ap01,
 * pdf, AC, 200, ...) comes from the sample file, so the asserts must change whenever that file
 * does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using PRIDARO.NX.Management.Tools.Configuration;
using PRIDARO.NX.Management.Tools.Configuration.Sections;
using Xunit;

namespace NX.Tests.Configuration
{
	/// <summary>
	/// 003 サーバー設定ファイル（NXConfigurationController）のジョブ
	/// </summary>
	public class NXConfigurationControllerTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test method, so these paths are unique to one test
		/// and no test sees another's edits.
		/// </summary>
		private readonly string dir;
		private readonly string path;

		public NXConfigurationControllerTests()
		{
			dir = Path.Combine(Path.GetTempPath(), "nxcfg-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			path = Path.Combine(dir, "NXServer.config");
			// The sample must be deployed under Configuration in the test output folder; File.Copy
			// throws if it is missing, which fails every test here before any assert runs.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", "NXServer.config"), path);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void Load_BrokenFile_ThrowsNamingTheFile()
		{
			var broken = Path.Combine(dir, "broken.config");
			// This is XML with unclosed elements, so parsing must fail; the controller is expected
			// to wrap that failure in a ConfigurationErrorsException that names the file and keeps
			// the parser's exception as InnerException.
			File.WriteAllText(broken, "<configuration><NXServerConfiguration>");
			var ex = Assert.Throws<ConfigurationErrorsException>(() => new NXConfigurationController(broken));
			Assert.Contains(broken, ex.Message);
			Assert.NotNull(ex.InnerException);
		}

		[Fact]
		public void KeyValueSections_SetSaveAndSaveAs_ReloadShowsChange()
		{
			var ctl = new NXConfigurationController(path);
			Assert.Equal(path, ctl.FilePath);
			Assert.Equal("ap01", ctl.GetNXApServerConfiguration()["SERVERNAME"]);
			// The sample holds exactly two keys in this section; the later SaveAs check relies on
			// such counts.
			Assert.Equal(2, ctl.GetNXApServerConfiguration().Count);
			Assert.Equal("localhost", ctl.GetNXServerApplicationConfiguration()["SERVERHOSTNAME"]);

			// 全置換: 渡さなかったキーは消える
			ctl.SetNXApServerConfiguration(new Dictionary<string, string> { { "SERVERNAME", "ap02" }, { "NEWKEY", "x" } });
			ctl.SetNXServerApplicationConfiguration(new Dictionary<string, string> { { "SERVERHOSTNAME", "nx.example" } });
			ctl.Save();

			// A second controller reads the file afresh, so these asserts prove that Save wrote
			// the change and not just that memory holds it: SERVERNAME changed and NEWKEY added,
			// and the sample's other key is gone.
			var saved = new NXConfigurationController(path);
			Assert.Equal(new Dictionary<string, string> { { "SERVERNAME", "ap02" }, { "NEWKEY", "x" } }, saved.GetNXApServerConfiguration());
			Assert.Equal(new Dictionary<string, string> { { "SERVERHOSTNAME", "nx.example" } }, saved.GetNXServerApplicationConfiguration());

			var other = Path.Combine(dir, "other.config");
			saved.SetNXApServerConfiguration(new Dictionary<string, string>());
			// SaveAs writes to the other file but leaves FilePath pointing at the original file.
			saved.SaveAs(other);
			Assert.Equal(path, saved.FilePath);
			Assert.Empty(new NXConfigurationController(other).GetNXApServerConfiguration());
			Assert.Equal("nx.example", new NXConfigurationController(other).GetNXServerApplicationConfiguration()["SERVERHOSTNAME"]);
			// The emptied section went only to the other file: the original still has the two keys
			// saved earlier (SERVERNAME and NEWKEY).
			Assert.Equal(2, new NXConfigurationController(path).GetNXApServerConfiguration().Count);
		}

		[Fact]
		public void GetNXServerConfiguration_MirrorsTheFile()
		{
			ServerSection s = new NXConfigurationController(path).GetNXServerConfiguration();

			// Class entries print as two space-separated names, inspectors as their number then a
			// name, and log categories as level:flag; the asserts below compare these string
			// forms.
			Assert.Equal("Sample.ExtendedConfigProvider Sample.Provider", s.Common.ExtendedConfigurationProviderClass.ToString());
			Assert.Equal("pdf", s.Common.PrintSetting.DefaultSettings);
			// Provider collections keep the file's order and can also be indexed by name, as the
			// next line does.
			Assert.Equal(new[] { "pdf", "xps" }, s.Common.PrintSetting.PrintEngineProviders.ConvertAll(p => p.Name));
			Assert.Equal("Sample.XpsPrintEngine", s.Common.PrintSetting.PrintEngineProviders["xps"].ClassName);
			Assert.Equal("Sample.Route", s.Common.RouteSearchSetting.RouteSearchEngineProviders["basic"].AssemblyName);

			Assert.Equal("AC", s.Database.DefaultDbConnection.ConnectionName);
			Assert.Equal(200, s.Database.RetryOnUpdate.Interval);
			Assert.Equal(5, s.Database.RetryOnUpdate.Count);
			Assert.Equal("System.Data.SqlClient", s.Database.Connections["AC"].DataProvider);
			// SqlResourceSettings is indexed by position, each entry holding one Oracle and one
			// SQL Server resource.
			Assert.Equal("Sample.Sql.Oracle", s.Database.SqlResourceSettings[0].SqlResourceForOracle.ResourceName);
			Assert.Equal("Sample.Sql.SqlServer", s.Database.SqlResourceSettings[0].SqlResourceForSqlServer.ResourceName);

			var comm = s.Framework.FrameworkCommunication;
			Assert.Equal("default", comm.DefaultSettings);
			Assert.Equal("1 Sample.DispatchInspector", comm.CommunicationSettings[0].DispatchMessageInspectors[0].ToString());
			Assert.Equal("2 Sample.ParameterInspector", comm.CommunicationSettings[0].ParameterInspectors[0].ToString());
			Assert.Equal("3 Sample.ErrorHandler", comm.CommunicationSettings[0].ErrorHandlers[0].ToString());

			Assert.Equal("Api,Exception", s.Logging.LogCategorySource[0].LogCategoryList);
			Assert.Equal("Verbose:False", s.Logging.DefaultLogCategory.ApiLog.Trace.ToString());
			Assert.Equal("Critical:True", s.Logging.DefaultLogCategory.ExceptionLog.FatalException.ToString());
			Assert.Equal("Error:True", s.Logging.DefaultLogCategory.FrameworkLog.SoapFault.ToString());

			Assert.Equal("Sample.AesProvider", s.Security.Cryptography.CryptoProviders["aes"].ClassName);
			Assert.True(s.Security.Cryptography.ConventionalEncryption.IsValid);
		}

		[Fact]
		public void SetNXServerConfiguration_EditsInEveryBranch_AreSaved()
		{
			var ctl = new NXConfigurationController(path);
			ServerSection s = ctl.GetNXServerConfiguration();

			// The edits below touch at least one value in every branch (Common, Database,
			// Framework, Logging, Security), so the reload checks cover how each branch is written
			// back.
			s.Common.ExtendedConfigurationProviderClass.ClassName = "Sample.OtherProvider";
			s.Common.PrintSetting.DefaultSettings = "xps";
			s.Common.PrintSetting.PrintEngineProviders.RemoveAt(0);
			s.Database.RetryOnUpdate.Count = 7;
			s.Database.Connections["AC"].ConnectionString = "Data Source=127.0.0.1";
			s.Database.SqlResourceSettings.Add(new SqlResourceSettingObject("extra", "O.Res", "O.Asm", "S.Res", "S.Asm"));
			s.Framework.FrameworkCommunication.CommunicationSettings[0].ErrorHandlers.Add(new InspectorObject(4, "Sample.SecondHandler", "Sample.Wcf"));
			s.Logging.DefaultLogCategory.ApiLog.Trace.TraceEventType = TraceEventType.Warning;
			s.Logging.LogCategorySource[0].LogCategoryList = "Api";
			s.Security.Cryptography.ConventionalEncryption.IsValid = false;
			s.Security.Cryptography.CryptoProviders.Add(new NamedClassAssemblyObject { Name = "des", ClassName = "Sample.Des", AssemblyName = "Sample.Crypto" });

			// IsServerValid は CommunicationTrace では書き戻されない
			s.Logging.DefaultLogCategory.FrameworkLog.CommunicationTrace.IsServerValid = true;
			// Unlike CommunicationTrace, the SqlTrace flag is expected to survive the save and
			// reload.
			s.Logging.DefaultLogCategory.FrameworkLog.SqlTrace.IsServerValid = true;

			// Edits to the tree reach the file only after SetNXServerConfiguration and then Save.
			ctl.SetNXServerConfiguration(s);
			ctl.Save();

			ServerSection r = new NXConfigurationController(path).GetNXServerConfiguration();
			Assert.Equal("Sample.OtherProvider", r.Common.ExtendedConfigurationProviderClass.ClassName);
			Assert.Equal("xps", r.Common.PrintSetting.DefaultSettings);
			// RemoveAt(0) removed pdf, the first provider, leaving xps alone.
			Assert.Equal(new[] { "xps" }, r.Common.PrintSetting.PrintEngineProviders.ConvertAll(p => p.Name));
			Assert.Equal(7, r.Database.RetryOnUpdate.Count);
			// Interval was not edited and must still read 200, so writing the branch back must not
			// reset sibling values.
			Assert.Equal(200, r.Database.RetryOnUpdate.Interval);
			Assert.Equal("Data Source=127.0.0.1", r.Database.Connections["AC"].ConnectionString);
			// The new entry was appended at index 1; its last argument became the SQL Server
			// AssemblyName and its second argument the Oracle ResourceName.
			Assert.Equal("S.Asm", r.Database.SqlResourceSettings[1].SqlResourceForSqlServer.AssemblyName);
			Assert.Equal("O.Res", r.Database.SqlResourceSettings[1].SqlResourceForOracle.ResourceName);
			Assert.Equal(new[] { "3 Sample.ErrorHandler", "4 Sample.SecondHandler" },
				r.Framework.FrameworkCommunication.CommunicationSettings[0].ErrorHandlers.ConvertAll(i => i.ToString()));
			Assert.Equal(TraceEventType.Warning, r.Logging.DefaultLogCategory.ApiLog.Trace.TraceEventType);
			Assert.Equal("Api", r.Logging.LogCategorySource[0].LogCategoryList);
			Assert.False(r.Security.Cryptography.ConventionalEncryption.IsValid);
			Assert.Equal("Sample.Des", r.Security.Cryptography.CryptoProviders["des"].ClassName);
			Assert.True(r.Logging.DefaultLogCategory.FrameworkLog.SqlTrace.IsServerValid);

			var text = File.ReadAllText(path);
			// The raw text is checked because the CommunicationTrace flag must keep its file value
			// false. The comparison ignores case, so the casing of attribute values does not
			// matter.
			Assert.Contains("communicationTrace traceEventType=\"Verbose\" isServerValid=\"false\"", text, StringComparison.OrdinalIgnoreCase);
			Assert.Contains("Sample.SecondHandler", text);
		}

		[Fact]
		public void TypeConverter_ShowsKeyStringOrTypeName()
		{
			ServerSection s = new NXConfigurationController(path).GetNXServerConfiguration();
			var conv = new NXConfigTypeConverter();

			// Objects with a key or a default show it: the connection name AC, and pdf for the
			// print setting. Conventional encryption shows name:flag.
			Assert.Equal("AC", conv.ConvertTo(s.Database.DefaultDbConnection, typeof(string)));
			Assert.Equal("pdf", conv.ConvertTo(s.Common.PrintSetting, typeof(string)));
			Assert.Equal("aes:True", conv.ConvertTo(s.Security.Cryptography.ConventionalEncryption, typeof(string)));
			// A section with no such value falls back to its short type name.
			Assert.Equal("CommonSection", conv.ConvertTo(s.Common, typeof(string)));
			s.Framework.FrameworkCommunication.DefaultSettings = null;
			// With DefaultSettings set to null, the communication section likewise falls back to
			// its type name.
			Assert.Equal("FrameworkCommunicationSection", conv.ConvertTo(s.Framework.FrameworkCommunication, typeof(string)));
			Assert.Equal("Warning:True", conv.ConvertTo(s.Logging.DefaultLogCategory.ApiLog.Warning, typeof(string)));
			// Checks that TypeDescriptor resolves the same short form for the section, not only a
			// directly created converter.
			Assert.Equal("CommonSection", TypeDescriptor.GetConverter(s.Common).ConvertToString(s.Common));
		}
	}
}
