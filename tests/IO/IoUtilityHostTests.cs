/*
 * Checks IoUtility and FileUtility jobs that depend on the host, comparing their results with host
 * tools: the network adapter list, getfacl for granted rights and gcab for building a cabinet.
 * Each test works in a fresh temp folder that Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using PRIDARO.NX.Management.Tools.IO;
using Xunit;

namespace NX.Tests.IO
{
	/// <summary>
	/// 003 IoUtility/FileUtility のうちホストに頼るジョブ（WMI の NIC 情報、cacls、expand.exe）
	/// </summary>
	public class IoUtilityHostTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public IoUtilityHostTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void GetNicInfo_GivesThisMachinesAdapter()
		{
			// Builds the MAC addresses of adapters that are up and not loopback as colon-separated
			// uppercase hex pairs, the form GetNicInfo's MACAddress value must match.
			string[] macs = NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up)
				.Select(n => string.Join(":", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))))
				.ToArray();
			Assert.NotEmpty(macs);
			Assert.Contains((string)IoUtility.GetNicInfo("MACAddress"), macs);
			Assert.NotEmpty((string[])IoUtility.GetNicInfo("IPAddress"));
			// An unknown property name yields null rather than an exception.
			Assert.Null(IoUtility.GetNicInfo("NoSuchProperty"));
		}

		[Fact]
		public void CreateDirectoryPermission_CreatesFolderAndGrantsUser()
		{
			string target = Path.Combine(dir, "granted");
			IoUtility.CreateDirectoryPermission(target, "nobody", "R");
			Assert.True(Directory.Exists(target));
			// Right "R" is expected to show up as a read-and-execute ACL entry for the user.
			Assert.Contains("user:nobody:r-x", Run("getfacl", "-p \"" + target + "\""));
		}

		[Fact]
		public void Cab_ExtractOneFileOrAll()
		{
			File.WriteAllText(Path.Combine(dir, "a.txt"), "first");
			File.WriteAllText(Path.Combine(dir, "b.dat"), "second");
			string cab = Path.Combine(dir, "sample.cab");
			Run("gcab", "-c -n \"" + cab + "\" \"" + Path.Combine(dir, "a.txt") + "\" \"" + Path.Combine(dir, "b.dat") + "\"");

			string one = Path.Combine(dir, "one");
			Directory.CreateDirectory(one);
			// Only the named file is extracted, even though the cabinet holds two.
			IoUtility.CabUnCompress(one, cab, "a.txt");
			Assert.Equal(new[] { "a.txt" }, Directory.GetFiles(one).Select(Path.GetFileName).ToArray());

			FileUtility files = new FileUtility(Path.Combine(dir, "temp"));
			string all = files.CabToFile(cab);
			Assert.Equal("second", File.ReadAllText(Path.Combine(all, "b.dat")));
			Assert.Equal("first", File.ReadAllText(Path.Combine(all, "a.txt")));
		}

		private static string Run(string file, string arguments)
		{
			// Standard output is read to the end before waiting, so a child that fills the pipe
			// cannot block WaitForExit.
			Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}
}
