/*
 * Tests ServerRegistry, SsoServerRegistry and NXRegistryHelper against the Mono registry. Each
 * writes values under a named entry, reads them back through a new instance, finds the entry
 * through GetQualeVexKeys, and deletes it with DeleteSubKey in a finally block, because the
 * entries outlive the test. Other tests create machine keys for a service ImagePath, SQL Server
 * instance names and W3SVC parameters directly through Microsoft.Win32.Registry, then remove them.
 */
using System;
using Microsoft.Win32;
using PRIDARO.NX.Management.Tools.Registry;
using Xunit;

namespace NX.Tests.Registry
{
	/// <summary>
	/// 003 レジストリ（Mono のレジストリ: /etc/mono/registry）
	/// </summary>
	public class RegistryTests
	{
		/// <summary>
		/// Both registry tests use this one entry name, so the second can show that an
		/// SsoServerRegistry entry does not show up in the ServerRegistry list.
		/// </summary>
		private const string Name = "NXTestsEntry";

		[Fact]
		public void ServerRegistry_SetReadListDelete_ReadByHelper()
		{
			var reg = new ServerRegistry(Name);
			reg.ServerUrl = "http://localhost/nx";
			reg.VirtualName = "nx";
			reg.SiteEntryName = "Default Web Site";
			reg.EntryID = "3";
			reg.QualeVexNXVer = "5.1";
			// Values are persisted and the writer closed before a second instance reads them.
			reg.SetRegistry();
			reg.Close();
			try
			{
				var read = new ServerRegistry(Name, true);
				Assert.Equal(new[] { "http://localhost/nx", "nx", "Default Web Site", "3", "5.1" },
					new[] { read.ServerUrl, read.VirtualName, read.SiteEntryName, read.EntryID, read.QualeVexNXVer });
				read.Close();

				// NXRegistryHelper reads the same entry that ServerRegistry wrote.
				var helper = new NXRegistryHelper(Name, true);
				Assert.Equal("http://localhost/nx", helper.ServerUrl);
				Assert.Equal("Default Web Site", helper.SiteEntryName);
				helper.Close();

				Assert.Contains(Name, ServerRegistry.GetQualeVexKeys(), StringComparer.OrdinalIgnoreCase);
				Assert.Contains(Name, NXRegistryHelper.GetQualeVexKeys(), StringComparer.OrdinalIgnoreCase);
			}
			finally
			{
				// A fresh instance does the delete, so cleanup runs even when an assertion above
				// fails.
				new ServerRegistry(Name).DeleteSubKey();
			}
			Assert.DoesNotContain(Name, ServerRegistry.GetQualeVexKeys(), StringComparer.OrdinalIgnoreCase);
		}

		[Fact]
		public void SsoServerRegistry_SetReadListDelete_KeptApartFromServer()
		{
			var reg = new SsoServerRegistry(Name);
			reg.ServerUrl = "http://localhost/sso";
			reg.EntryID = "7";
			reg.SetRegistry();
			reg.Close();
			try
			{
				var read = new SsoServerRegistry(Name, true);
				Assert.Equal("http://localhost/sso", read.ServerUrl);
				Assert.Equal("7", read.EntryID);
				read.Close();
				Assert.Contains(Name, SsoServerRegistry.GetQualeVexKeys(), StringComparer.OrdinalIgnoreCase);
				// The null fallback lets this assertion work when ServerRegistry.GetQualeVexKeys
				// returns null.
				Assert.DoesNotContain(Name, ServerRegistry.GetQualeVexKeys() ?? new string[0], StringComparer.OrdinalIgnoreCase);
			}
			finally
			{
				new SsoServerRegistry(Name).DeleteSubKey();
			}
			Assert.DoesNotContain(Name, SsoServerRegistry.GetQualeVexKeys(), StringComparer.OrdinalIgnoreCase);
		}

		[Fact]
		public void ServicePathAndSqlServerKeys_FromMachineRegistry()
		{
			const string services = @"SYSTEM\CurrentControlSet\Services\";
			const string instances = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\";
			using (RegistryKey svc = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(services + "NXTestsService"))
			{
				// The stored ImagePath is quoted and followed by an argument. GetWinServicePath is
				// expected to return only the path inside the quotes.
				svc.SetValue("ImagePath", "\"/opt/nx/NX Service.exe\" -service");
			}
			const string sqlServer = @"SOFTWARE\Microsoft\Microsoft SQL Server";
			// Records whether the SQL Server key already existed. Cleanup then deletes only the
			// test instance key, or the whole SQL Server tree if this test created it.
			bool hadSqlServer = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sqlServer) != null;
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(instances + "NXTESTSSQL").Close();
			try
			{
				Assert.Equal("/opt/nx/NX Service.exe", ServerRegistry.GetWinServicePath("NXTestsService"));
				Assert.Equal("/opt/nx/NX Service.exe", SsoServerRegistry.GetWinServicePath("NXTestsService"));
				// A service key that does not exist gives null.
				Assert.Null(ServerRegistry.GetWinServicePath("NXTestsNoService"));

				Assert.Contains("NXTESTSSQL", ServerRegistry.GetSqlServerKeys(), StringComparer.OrdinalIgnoreCase);
				Assert.Contains("NXTESTSSQL", SsoServerRegistry.GetSqlServerKeys(), StringComparer.OrdinalIgnoreCase);
			}
			finally
			{
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(services + "NXTestsService");
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(hadSqlServer ? instances + "NXTESTSSQL" : sqlServer);
			}
		}

		[Fact]
		public void GetIISVersion_MinusOneWithoutIis_MajorVersionWithIt()
		{
			const string parameters = @"SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";
			// The test expects no W3SVC Parameters key at the start, which gives -1.
			Assert.Equal(-1, NXRegistryHelper.GetIISVersion());

			using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(parameters))
			{
				// A DWord MajorVersion of 10 is read back as 10.
				key.SetValue("MajorVersion", 10, RegistryValueKind.DWord);
			}
			try
			{
				Assert.Equal(10, NXRegistryHelper.GetIISVersion());
			}
			finally
			{
				// The whole W3SVC key is deleted, because CreateSubKey above created every missing
				// key on the path.
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\W3SVC");
			}
		}
	}
}
