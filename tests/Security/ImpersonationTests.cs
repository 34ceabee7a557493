/*
 * Tests NXImpersonatorManager.ImpersonateValidUser in a process running as root. The returned
 * object switches the current identity to the named user until it is disposed, and writing into a
 * temp directory created by root shows the change in file permissions.
 */
using System;
using System.IO;
using System.Security.Principal;
using PRIDARO.NX.Framework.Utility;
using PRIDARO.NX.Management.Tools.Security;
using Xunit;

namespace NX.Tests.Security
{
	/// <summary>
	/// 003 なりすまし（NXImpersonatorManager）のジョブ。root で実行する。
	/// </summary>
	public class ImpersonationTests
	{
		[Fact]
		public void ImpersonateValidUser_Nobody_UntilDispose()
		{
			// The directory is created as root, so the impersonated nobody cannot write into it.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				using (new NXImpersonatorManager().ImpersonateValidUser("nobody", "", ""))
				{
					Assert.Equal("nobody", WindowsIdentity.GetCurrent().Name);
					Assert.Throws<UnauthorizedAccessException>(() => File.WriteAllText(Path.Combine(dir, "a.txt"), "x"));
				}
				Assert.Equal("root", WindowsIdentity.GetCurrent().Name);
				File.WriteAllText(Path.Combine(dir, "a.txt"), "x");
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void ImpersonateValidUser_UnknownUser_GivesNXSystemException()
		{
			// An unknown user raises NXSystemException, and the identity afterwards is still root.
			Assert.Throws<NXSystemException>(() => new NXImpersonatorManager().ImpersonateValidUser("no-such-user-nx", "", ""));
			Assert.Equal("root", WindowsIdentity.GetCurrent().Name);
		}
	}
}
