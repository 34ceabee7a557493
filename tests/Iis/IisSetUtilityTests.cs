/*
 * Runs IisSetUtility against a private copy of a fixture applicationHost.config, found through the
 * NX_IIS_APPHOST_CONFIG variable. Each job is checked by reloading the XML or opening a
 * ServerManager. The fixture holds Default Web Site and Intranet (id 2), with applications such as
 * /nx, /nxadmin and /legacy, and the tests rely on its exact contents and order. The constructor
 * copies the fixture and redirects the variable; Dispose restores the previous value and deletes
 * the folder, so every test starts from the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Web.Administration;
using PRIDARO.NX.Management.Tools.Iis;
using Xunit;

namespace NX.Tests.Iis
{
	/// <summary>
	/// 003 IIS 設定 (IisSetUtility) のジョブ。applicationHost.config の写しを NX_IIS_APPHOST_CONFIG で指します。
	/// </summary>
	public class IisSetUtilityTests : IDisposable
	{
		private const string Site = "Default Web Site";
		private readonly string folder;
		private readonly string configPath;
		private readonly string oldConfig;

		public IisSetUtilityTests()
		{
			folder = Path.Combine(Path.GetTempPath(), "nx-iis-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			configPath = Path.Combine(folder, "applicationHost.config");
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Iis", "applicationHost.config"), configPath);
			// The previous value is kept so Dispose can put it back, since the variable is
			// process-wide and would otherwise leak into other test classes.
			oldConfig = Environment.GetEnvironmentVariable("NX_IIS_APPHOST_CONFIG");
			Environment.SetEnvironmentVariable("NX_IIS_APPHOST_CONFIG", configPath);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("NX_IIS_APPHOST_CONFIG", oldConfig);
			Directory.Delete(folder, true);
		}

		private XElement Config()
		{
			// Reloaded from disk on every call so each assertion sees the latest write.
			return XDocument.Load(configPath).Root;
		}

		private XElement Location(string path)
		{
			// Single throws when no location, or more than one, has exactly this path.
			return Config().Elements("location").Single(e => (string)e.Attribute("path") == path);
		}

		[Fact]
		public void CreateSite_VirtualDirectory_Pool_AndAssign()
		{
			string root = Path.Combine(folder, "shop");
			string app = Path.Combine(folder, "app");
			IisSetUtility.CreateSite("Shop", root, 8081);
			IisSetUtility.CreateVirtualDirectory("Shop", "app", "app", app);
			IisSetUtility.CreateApplicationPool("ShopPool");
			IisSetUtility.AssignApplicationPoolSite("Shop", "app", "ShopPool");

			Assert.Equal(new[] { Site, "Intranet", "Shop" }, IisSetUtility.GetSiteInfo());
			// The new site takes the next id after the fixture's two sites.
			Assert.Equal("3", IisSetUtility.GetSiteId("Shop"));
			// Binding keys take the IP:port:host form with an empty host; the value is the
			// protocol.
			Assert.Equal(new Dictionary<string, string> { { "*:8081:", "http" } }, IisSetUtility.GetBindingsInfo("Shop"));
			Assert.Equal(new List<string> { root, app }, IisSetUtility.GetAllPysicalDirectoryInformation("Shop"));
			XElement site = Config().Descendants("site").Single(e => (string)e.Attribute("name") == "Shop");
			Assert.Equal("true", (string)site.Attribute("serverAutoStart"));
			// The pool is set on the last application of the site, the one created for app.
			Assert.Equal("ShopPool", (string)site.Elements("application").Last().Attribute("applicationPool"));
			XElement pool = Config().Descendants("add").Single(e => (string)e.Attribute("name") == "ShopPool");
			// A newly created pool gets runtime v4.0.
			Assert.Equal("v4.0", (string)pool.Attribute("managedRuntimeVersion"));
		}

		[Fact]
		public void DeleteVirtualDirectory_RemovesPoolOnlyWhenNoApplicationUsesIt()
		{
			// /admin and its pool, not /nxadmin and SharedPool whose names they end
			IisSetUtility.CreateVirtualDirectory(Site, "admin", "admin", Path.Combine(folder, "admin"));
			IisSetUtility.CreateApplicationPool("AdminSharedPool");
			IisSetUtility.AssignApplicationPoolSite(Site, "admin", "AdminSharedPool");
			// Deleting /admin removes its pool too, since no other application uses
			// AdminSharedPool.
			IisSetUtility.DeleteVirtualDirectory(Site, "admin");
			// StaticPool is still used by Intranet/static
			IisSetUtility.CreateVirtualDirectory(Site, "static", "static", Path.Combine(folder, "static"));
			IisSetUtility.AssignApplicationPoolSite(Site, "static", "StaticPool");
			IisSetUtility.DeleteVirtualDirectory(Site, "static");
			// SharedPool is still used by /nx
			IisSetUtility.DeleteVirtualDirectory(Site, "nxadmin");
			IisSetUtility.DeleteVirtualDirectory(Site, "legacy");

			var apps = Config().Descendants("site").First().Elements("application").Select(e => (string)e.Attribute("path"));
			Assert.Equal(new[] { "/", "/nx" }, apps);
			var pools = Config().Descendants("applicationPools").Single().Elements("add").Select(e => (string)e.Attribute("name"));
			// StaticPool and SharedPool survive because they are still in use; the expected list
			// holds no pool of /admin or /legacy.
			Assert.Equal(new[] { "DefaultAppPool", "SharedPool", "StaticPool" }, pools);

			// no application matches: nothing is written
			string before = File.ReadAllText(configPath);
			// An unknown application throws InvalidOperationException, and comparing the whole
			// file text shows nothing was saved before the throw.
			Assert.Throws<InvalidOperationException>(() => IisSetUtility.DeleteVirtualDirectory(Site, "missing"));
			Assert.Equal(before, File.ReadAllText(configPath));
		}

		[Fact]
		public void StartStop_SiteAndPool_AndPoolRuntimeVersion()
		{
			IisSetUtility.StopSite("Intranet");
			// Stopping and starting a site writes its state attribute; Intranet is the last site
			// in the file.
			Assert.Equal("Stopped", (string)Config().Descendants("site").Last().Attribute("state"));
			IisSetUtility.StartSite("Intranet");
			Assert.Equal("Started", (string)Config().Descendants("site").Last().Attribute("state"));

			IisSetUtility.ApplicationStop(Site, "nx");
			using (var mgr = new ServerManager())
			{
				// ApplicationStop stops the pool that /nx runs in, read back through a fresh
				// ServerManager.
				Assert.Equal(ObjectState.Stopped, mgr.ApplicationPools["SharedPool"].State);
			}
			IisSetUtility.ApplicationStart(Site, "nx");
			using (var mgr = new ServerManager())
			{
				Assert.Equal(ObjectState.Started, mgr.ApplicationPools["SharedPool"].State);
			}
			// An empty application name is rejected with InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => IisSetUtility.ApplicationStop(Site, ""));
			// /admin's own pool, not that of /nxadmin
			IisSetUtility.CreateVirtualDirectory(Site, "admin", "admin", Path.Combine(folder, "admin"));
			IisSetUtility.CreateApplicationPool("AdminPool");
			IisSetUtility.AssignApplicationPoolSite(Site, "admin", "AdminPool");
			IisSetUtility.ApplicationStop(Site, "admin");
			using (var mgr = new ServerManager())
			{
				Assert.Equal(ObjectState.Stopped, mgr.ApplicationPools["AdminPool"].State);
				// SharedPool staying Started shows the application is matched by its full name,
				// not by a name ending.
				Assert.Equal(ObjectState.Started, mgr.ApplicationPools["SharedPool"].State);
			}

			// only a v2.0 pool moves to v4.0; a pool without managed code stays as it is
			IisSetUtility.ChangeApplicationPoolRuntimeVersion4(Site, "legacy");
			IisSetUtility.ChangeApplicationPoolRuntimeVersion4("Intranet", "static");
			using (var mgr = new ServerManager())
			{
				Assert.Equal("v4.0", mgr.ApplicationPools["LegacyPool"].ManagedRuntimeVersion);
				// An empty runtime version means no managed code, so StaticPool keeps it.
				Assert.Equal("", mgr.ApplicationPools["StaticPool"].ManagedRuntimeVersion);
			}
		}

		[Fact]
		public void AddMimeType_WritesWebConfig_LeavesExistingExtension()
		{
			string app = Path.Combine(folder, "mime");
			Directory.CreateDirectory(app);
			// The mime maps go into web.config in the application's physical folder, which is
			// created beforehand.
			IisSetUtility.CreateVirtualDirectory(Site, "mime", "mime", app);
			IisSetUtility.AddMimeType(Site, "mime", "system.webServer/staticContent", ".json", "application/json");
			IisSetUtility.AddMimeType(Site, "mime", "system.webServer/staticContent", ".json", "text/plain");
			IisSetUtility.AddMimeType(Site, "mime", "system.webServer/staticContent", ".JSON", "text/json");

			var maps = XDocument.Load(Path.Combine(app, "web.config")).Descendants("mimeMap")
				.Select(e => (string)e.Attribute("fileExtension") + "=" + (string)e.Attribute("mimeType"));
			// Only the first mapping stays: a later one for the same extension, in either letter
			// case, is ignored.
			Assert.Equal(new[] { ".json=application/json" }, maps);
		}

		[Fact]
		public void DefaultDocument_DirectoryBrowse_UploadSize_AtLocations()
		{
			// 自身の一覧とサーバー全体から引き継いだ一覧
			Assert.True(IisSetUtility.CheckDefaultDocument(Site, "/legacy", "index.htm"));
			Assert.True(IisSetUtility.CheckDefaultDocument(Site, "/nx", "index.html"));
			Assert.False(IisSetUtility.CheckDefaultDocument(Site, "/nx", "top.aspx"));
			// Adding writes a location for Site/nx with its own enabled defaultDocument holding
			// just top.aspx, while the server-level list keeps its two entries.
			IisSetUtility.AddDefaultDocument(Site, "/nx", "top.aspx");
			Assert.True(IisSetUtility.CheckDefaultDocument(Site, "/nx", "top.aspx"));
			XElement doc = Location(Site + "/nx").Descendants("defaultDocument").Single();
			Assert.Equal("true", (string)doc.Attribute("enabled"));
			Assert.Equal(new[] { "top.aspx" }, doc.Descendants("add").Select(e => (string)e.Attribute("value")));
			Assert.Equal(2, Config().Element("system.webServer").Descendants("add").Count());

			// 無い値はサーバー全体 (false) から、/nx/sub は /nx から引き継ぐ
			Assert.False(IisSetUtility.CheckDirectoryBrowser(Site, "/nx"));
			IisSetUtility.SetDirectoryBrowser(Site, "/nx", true);
			Assert.True(IisSetUtility.CheckDirectoryBrowser(Site, "/nx"));
			Assert.True(IisSetUtility.CheckDirectoryBrowser(Site, "/nx/sub"));
			Assert.False(IisSetUtility.CheckDirectoryBrowser(Site, "/legacy"));
			IisSetUtility.SetDirectoryBrowser(Site, "/nx", false);
			Assert.False(IisSetUtility.CheckDirectoryBrowser(Site, "/nx"));
			// disabling leaves the flags written when it was enabled
			Assert.Equal("Date, Time, Size, Extension", (string)Location(Site + "/nx").Descendants("directoryBrowse").Single().Attribute("showFlags"));

			// With only a site name, the upload limit is written to the location Site/PresenLib as
			// 160000000 bytes.
			IisSetUtility.AddFileUploadSize(Site);
			XElement limits = Location(Site + "/PresenLib").Descendants("requestLimits").Single();
			Assert.Equal("160000000", (string)limits.Attribute("maxAllowedContentLength"));
		}

		[Fact]
		public void Ssl_FlagEightCounts_AndLocationsRemovedByName()
		{
			// CheckSSL takes one combined site and application path; /nx starts without the SSL
			// bit.
			Assert.False(IisSetUtility.CheckSSL(Site + "/nx"));
			// /legacy follows the site's sslFlags="Ssl"
			Assert.True(IisSetUtility.CheckSSL(Site + "/legacy"));
			// SetSSL on the site path alone clears the flag that /legacy inherits.
			IisSetUtility.SetSSL(Site, false);
			Assert.False(IisSetUtility.CheckSSL(Site + "/legacy"));
			// 264 = SSL required plus a client-certificate bit
			Assert.True(IisSetUtility.CheckSSL(Site + "/nxadmin"));
			IisSetUtility.SetSSL(Site + "/nx", true);
			Assert.True(IisSetUtility.CheckSSL(Site + "/nx"));
			IisSetUtility.SetSSL(Site + "/nx", false);
			Assert.False(IisSetUtility.CheckSSL(Site + "/nx"));

			// "Default Web Site/nx" is contained in ".../nxadmin" as well, which stays
			IisSetUtility.DeleteAppHostLocation(Site, "nx");
			// The remaining locations keep their file order, and only the exact Site/nx location
			// is gone.
			Assert.Equal(new[] { Site, Site + "/nxadmin", Site + "/legacy" }, Config().Elements("location").Select(e => (string)e.Attribute("path")));
		}

		[Fact]
		public void Queries_SitesVirtualDirectoriesPathsBindings_AndVirtualNameCheck()
		{
			Assert.Equal(new[] { Site, "Intranet" }, IisSetUtility.GetSiteInfo());
			// GetVirtualDirInfo lists the virtual directory paths of an application and is empty
			// when the application does not exist.
			Assert.Equal(new[] { "/" }, IisSetUtility.GetVirtualDirInfo(Site, "nx"));
			Assert.Empty(IisSetUtility.GetVirtualDirInfo(Site, "none"));
			Assert.True(IisSetUtility.GetVirtualDirPathInfo(Site, "docs"));
			Assert.False(IisSetUtility.GetVirtualDirPathInfo(Site, "none"));
			// Physical paths come back exactly as written in the fixture.
			Assert.Equal("/srv/www/nx", IisSetUtility.GetPhysicalDirInfo(Site, "/nx"));
			Assert.Equal(new[] { "/srv/intranet", "/srv/intranet/static" }, IisSetUtility.GetAllPysicalDirectoryInformation("Intranet"));
			Assert.Equal(new Dictionary<string, string> { { "*:80:", "http" }, { "*:443:", "https" } }, IisSetUtility.GetBindingsInfo(Site));
			Assert.Empty(IisSetUtility.GetBindingsInfo("No Such Site"));
			Assert.Equal("2", IisSetUtility.GetSiteId("Intranet"));
			Assert.Equal("Intranet", IisSetUtility.GetSiteName("2"));
			// An unknown id gives an empty string, not null.
			Assert.Equal("", IisSetUtility.GetSiteName("9"));

			// An empty string means the parent path exists and the last segment is free. The
			// Japanese messages report either that the virtual directory already exists or which
			// parent segment is missing.
			Assert.Equal("", IisSetUtility.VirtualNameCheck(Site, "http://localhost/docs/newapp"));
			Assert.Equal("仮想ディレクトリが存在します。", IisSetUtility.VirtualNameCheck(Site, "http://localhost/nx/"));
			Assert.Equal("指定された none ディレクトリが存在しません。", IisSetUtility.VirtualNameCheck(Site, "http://localhost/none/newapp"));
		}

		[Fact]
		public void ConstitutionFileBackUp_CopiesConfigThroughAppcmd()
		{
			// Mono gives Environment.SpecialFolder.System as "", so inetsrv/appcmd.exe is taken from the working directory
			string oldDirectory = Directory.GetCurrentDirectory();
			string backup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "inetsrv", "backup");
			string name = Guid.NewGuid().ToString("N");
			// The working directory is moved to the test output so the relative inetsrv/appcmd.exe
			// is found; finally restores it.
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			try
			{
				Assert.True(IisSetUtility.ConstitutionFileBackUp("we\"b" + name));
				// The double quote is dropped from the name used for the backup folder, which must
				// be unique under inetsrv/backup.
				string saved = Directory.GetDirectories(backup, "qualevexNX-*-web" + name).Single();
				// The backup is a verbatim copy of the current config.
				Assert.Equal(File.ReadAllText(configPath), File.ReadAllText(Path.Combine(saved, "applicationHost.config")));

				// the backup folder is left empty when appcmd cannot copy the file
				Environment.SetEnvironmentVariable("NX_IIS_APPHOST_CONFIG", Path.Combine(folder, "missing.config"));
				// With the config path pointing at a missing file, the job reports false.
				Assert.False(IisSetUtility.ConstitutionFileBackUp("x" + name));
			}
			finally
			{
				Directory.SetCurrentDirectory(oldDirectory);
				// Both backup folders end with the GUID, so they are removed even after a failed
				// assertion.
				foreach (string dir in Directory.GetDirectories(backup, "*" + name))
				{
					Directory.Delete(dir, true);
				}
			}
		}
	}
}
