/*
 * Makes the calling thread act as another Windows account. ImpersonateValidUser reverts to the
 * process identity, logs the credentials on interactively, duplicates that token at the
 * Impersonation level and impersonates it, then returns this instance so that disposing it ends
 * the impersonation. Both token handles and the impersonation context live in fields. Close undoes
 * and releases them, and runs after a failed attempt, on Dispose or from the finalizer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using PRIDARO.NX.Framework.Utility;

namespace PRIDARO.NX.Management.Tools.Security
{
	public class NXImpersonatorManager : IDisposable
	{

		#region Variables

		public const Int32 LOGON32_LOGON_INTERACTIVE = 2;
		public const Int32 LOGON32_PROVIDER_DEFAULT = 0;

		/// <summary>
		/// Zero means no handle is held; Close checks this before closing and resets it afterwards.
		/// </summary>
		IntPtr token = new IntPtr(0);
		IntPtr tokenDuplicate = new IntPtr(0);
		private bool disposed = false;
		WindowsImpersonationContext impersonationContext = null;

		#endregion


		#region Constructors/Finalizers

		public NXImpersonatorManager()
		{
			this.disposed = false;
			this.impersonationContext = null;
			this.token = new IntPtr(0);
			this.tokenDuplicate = new IntPtr(0);
		}

		~NXImpersonatorManager()
		{
			this.Dispose(false);
		}

		#endregion Constructors/Finalizers


		#region Methods - Public

		public NXImpersonatorManager ImpersonateValidUser(String userName, String domainName, String passWord)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().ToString());
			}

			// Each native step must report success (true or nonzero) to go on; any failure drops
			// through to the cleanup below.
			if (RevertToSelf())
			{
				if (LogonUserA(userName, domainName, passWord, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref token) != 0)
				{

					if (DuplicateToken(token, (Int32)SecurityImpersonationLevel.Impersonation, ref tokenDuplicate) != 0)
					{

						// The identity object is disposed at once, but the returned context stays
						// in the field until Close calls Undo.
						using (WindowsIdentity windowsIdentity = new WindowsIdentity(tokenDuplicate))
						{
							impersonationContext = windowsIdentity.Impersonate();
						}

						if (impersonationContext != null)
						{
							return this;
						}
					}
				}
			}

			// Releases whatever the failed step left open, so a failed call holds no token or
			// impersonation.
			Close();

			throw new NXSystemException();
		}

		#endregion


		#region Methods - private functions

		private void Close()
		{
			if (impersonationContext != null)
			{
				try
				{
					// Undo runs before the handles are closed; the finally clears the field even
					// if Undo throws, so a repeat Close skips it.
					impersonationContext.Undo();
				}
				finally
				{
					impersonationContext = null;
				}
			}

			if (tokenDuplicate != IntPtr.Zero)
			{
				try
				{
					CloseHandle(tokenDuplicate);
				}
				finally
				{
					tokenDuplicate = IntPtr.Zero;
				}
			}

			if (token != IntPtr.Zero)
			{
				try
				{
					CloseHandle(token);
				}
				finally
				{
					token = IntPtr.Zero;
				}
			}
		}

		protected virtual void Dispose(Boolean disposing)
		{
			if (disposed)
			{
				return;
			}

			// Set before cleanup so a later Dispose or the finalizer returns early; disposing is
			// ignored and cleanup is the same either way.
			disposed = true;

			Close();
		}

		#endregion


		#region Methods - Public static functions

		//declaration of all function used for impersonating user
		[DllImport("advapi32.dll")]
		public static extern Int32 LogonUserA(String lpszUserName, String lpszDomain, String lpszPassword, Int32 dwLogonType, Int32 dwLogonProvider, ref IntPtr phToken);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern Int32 DuplicateToken(IntPtr hToken, Int32 impersonationLevel, ref IntPtr hNewToken);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern Boolean RevertToSelf();

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern Boolean CloseHandle(IntPtr handle);

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
