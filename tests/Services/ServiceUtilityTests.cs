/*
 * Tests ServiceUtility and IisSetUtility against files named by environment variables:
 * NX_SERVICES_FILE lists "name state" lines, and NX_IIS_APPHOST_CONFIG points to an
 * applicationHost.config. The constructor writes a fresh services file in a new temp directory for
 * each test. Dispose restores the previous variable values and deletes the directory.
 * SampleServiceInstaller is the assembly that installutil runs to register and remove a service.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using PRIDARO.NX.Management.Tools.Iis;
using Xunit;

namespace NX.Tests.Services
{
	/// <summary>
	/// 003 Windows サービス（ServiceUtility）と IIS の起動・停止（IisSetUtility）のジョブ
	/// </summary>
	public class ServiceUtilityTests : IDisposable
	{
		private const string ServicesVariable = "NX_SERVICES_FILE";
		private const string IisVariable = "NX_IIS_APPHOST_CONFIG";

		/// <summary>
		/// These initializers run before the constructor body sets the variable, so they capture
		/// the values from before the test.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private readonly string oldServices = Environment.GetEnvironmentVariable(ServicesVariable);
		private readonly string oldIis = Environment.GetEnvironmentVariable(IisVariable);

		public ServiceUtilityTests()
		{
			Directory.CreateDirectory(dir);
			string services = Path.Combine(dir, "services");
			// Both services start as Running. The lowercase w3svc line is what the IIS test
			// expects to find without regard to case.
			File.WriteAllText(services, "w3svc Running\nNXSampleSvc Running\n");
			Environment.SetEnvironmentVariable(ServicesVariable, services);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable(ServicesVariable, oldServices);
			Environment.SetEnvironmentVariable(IisVariable, oldIis);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void Service_StopStart_ExactNameOnly()
		{
			Assert.True(ServiceUtility.ServiceExists("NXSampleSvc"));
			// Service lookup by name is case-sensitive.
			Assert.False(ServiceUtility.ServiceExists("nxsamplesvc"));
			Assert.False(ServiceUtility.IsServiceStop("NXSampleSvc"));

			ServiceUtility.ServiceStop("NXSampleSvc");
			Assert.True(ServiceUtility.IsServiceStop("NXSampleSvc"));
			ServiceUtility.ServiceStart("NXSampleSvc");
			Assert.False(ServiceUtility.IsServiceStop("NXSampleSvc"));

			// An unknown service name throws instead of being reported as stopped.
			Assert.Throws<InvalidOperationException>(() => ServiceUtility.IsServiceStop("NoSuchSvc"));
			Assert.Throws<InvalidOperationException>(() => ServiceUtility.ServiceStart("NoSuchSvc"));
		}

		[Fact]
		public void Iis_StopStart_AndApplicationWithoutPool()
		{
			string config = Path.Combine(dir, "applicationHost.config");
			// The applications have no applicationPool attribute and the pool list is empty.
			File.WriteAllText(config, "<configuration><system.applicationHost><applicationPools /><sites>"
				+ "<site name=\"NXSite\" id=\"1\"><application path=\"/\" /><application path=\"/nx\" /></site>"
				+ "</sites></system.applicationHost></configuration>");
			Environment.SetEnvironmentVariable(IisVariable, config);

			// W3SVC は大文字小文字を区別せずに見つかる
			Assert.False(IisSetUtility.IsIisStop());
			// While IIS runs, asking whether an application with no pool is stopped throws. After
			// IisStop, the same call reports it as stopped.
			Assert.Throws<InvalidOperationException>(() => IisSetUtility.IsApplicationStop("NXSite", "nx"));

			IisSetUtility.IisStop();
			Assert.True(IisSetUtility.IsIisStop());
			Assert.True(IisSetUtility.IsApplicationStop("NXSite", "nx"));

			IisSetUtility.IisStart();
			Assert.False(IisSetUtility.IsIisStop());
		}

		[Fact]
		public void WinService_RegisterAndDeleteThroughInstallUtil()
		{
			Assert.False(ServiceUtility.ServiceExists(SampleServiceInstaller.Name));

			// Registering runs the installer below, which appends a Stopped line to the services
			// file and writes ImagePath.
			ServiceUtility.RegisterWinService(typeof(SampleServiceInstaller).Assembly.Location);
			Assert.True(ServiceUtility.ServiceExists(SampleServiceInstaller.Name));

			// 削除はレジストリの ImagePath から見つけたアセンブリで行う
			ServiceUtility.DeleteWinService(SampleServiceInstaller.Name);
			Assert.False(ServiceUtility.ServiceExists(SampleServiceInstaller.Name));
		}
	}

	/// <summary>
	/// installutil で登録・削除されるサービスのインストーラ（サービス一覧ファイルと ImagePath を書く）。
	/// Mono の installutil は削除のときも Install を呼ぶため、削除は AfterUninstall で行う。
	/// </summary>
	[RunInstaller(true)]
	public class SampleServiceInstaller : Installer
	{
		public const string Name = "NXInstalledSampleSvc";
		private const string Key = @"SYSTEM\CurrentControlSet\Services\" + Name;
		/// <summary>
		/// Set before uninstall, so the Install call made during removal does nothing.
		/// </summary>
		private bool uninstalling;

		public SampleServiceInstaller()
		{
			BeforeUninstall += (sender, e) => uninstalling = true;
			AfterUninstall += (sender, e) => Remove();
		}

		public override void Install(IDictionary stateSaver)
		{
			if (uninstalling)
			{
				return;
			}
			// Adds the service as Stopped to the file named by the same variable the test class
			// sets.
			File.AppendAllText(Environment.GetEnvironmentVariable("NX_SERVICES_FILE"), Name + " Stopped\n");
			using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Key))
			{
				// The quoted path to this assembly, which DeleteWinService reads back to find the
				// installer.
				key.SetValue("ImagePath", "\"" + GetType().Assembly.Location + "\"");
			}
		}

		private static void Remove()
		{
			string file = Environment.GetEnvironmentVariable("NX_SERVICES_FILE");
			// Matching Name plus a space removes only this service's exact line, not lines for
			// names that merely start with it.
			File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith(Name + " ")).ToArray());
			// With false, a missing key does not throw.
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(Key, false);
		}
	}
}
