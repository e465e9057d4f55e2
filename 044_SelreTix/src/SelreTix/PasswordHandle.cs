/*
 * Wraps one native block of 0x858 bytes in a disposable managed object. The constructor allocates
 * the block with Module1.@new, passes it to Module1.dd and stores dd's result as the only field.
 * Most public methods forward that pointer, plus any argument, to a Module1 function and return
 * its result unchanged. String arguments are first copied to unmanaged ANSI memory for the call.
 * Dispose(true) passes the pointer to de, releases it with delete and clears the field.
 */
namespace SelreTix
{
	using System;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Security.Permissions;

	public partial class PasswordHandle : IDisposable
	{
		// Fields
		private unsafe NativePasswordState* m_pCVPassword;

		// Methods
		public unsafe PasswordHandle([MarshalAs(UnmanagedType.U1)] bool r_bPrintTrueOrFalse)
		{
			// The 0x858 bytes match the declared Size of NativePasswordState, so the block holds
			// exactly one of them.
			NativePasswordState* xPtr = (NativePasswordState*) Module1.@new(0x858);
			// Stays false only if dd throws, so the finally block frees the raw allocation instead
			// of leaking it.
			bool flag = false;
			try
			{
				NativePasswordState* xPtr2;
				if (xPtr != null)
				{
					xPtr2 = Module1.dd(xPtr, r_bPrintTrueOrFalse);
					flag = true;
				}
				else
				{
					flag = true;
					// A null allocation leaves the field null; every later call then passes null
					// to the native functions.
					xPtr2 = (NativePasswordState*) ((void*) 0);
				}
				this.m_pCVPassword = xPtr2;
			}
			finally
			{
				if (!flag)
				{
					Module1.delete(xPtr);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// With disposing false, dy runs the same de/delete steps but leaves the field set.
			if (!disposing)
			{
				this.dy();
			}
			else
			{
				NativePasswordState* pPtr = this.m_pCVPassword;
				if (pPtr != null)
				{
					Module1.de(pPtr);
					Module1.delete(pPtr);
					// Clearing the field makes a second Dispose(true) skip the null check's body,
					// so the block is not released twice.
					this.m_pCVPassword = null;
				}
			}
		}

		private unsafe void dx()
		{
			NativePasswordState* pPtr = this.m_pCVPassword;
			if (pPtr != null)
			{
				Module1.de(pPtr);
				Module1.delete(pPtr);
			}
		}

		private unsafe void dy()
		{
			NativePasswordState* pPtr = this.m_pCVPassword;
			if (pPtr != null)
			{
				Module1.de(pPtr);
				Module1.delete(pPtr);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public unsafe ulong GetPasswordHash()
		{
			// The field is not checked here; after Dispose it is null and that null is what dn
			// receives.
			return Module1.dn(this.m_pCVPassword);
		}

		public unsafe ulong EncryptWithKey(uint r_ulEncryptKey)
		{
			return Module1.dp(this.m_pCVPassword, r_ulEncryptKey);
		}

		public unsafe uint GetKeyVersion()
		{
			return Module1.dq(this.m_pCVPassword);
		}

		public unsafe int SetKeyVersion(uint r_ulEncryptKey)
		{
			return Module1.dr(this.m_pCVPassword, r_ulEncryptKey);
		}

		public unsafe uint GetEncryptVersion()
		{
			return Module1.dv(this.m_pCVPassword);
		}

		public unsafe int ValidateEncryptVersion(uint r_ulEncryptVersion)
		{
			return Module1.dw(this.m_pCVPassword, r_ulEncryptVersion);
		}

		public unsafe int SetPassword(string r_szPasswordManaged)
		{
			// The native call sees a null-terminated ANSI copy of the string; a null string gives
			// a zero pointer.
			IntPtr hglobalAnsi = Marshal.StringToHGlobalAnsi(r_szPasswordManaged);
			sbyte* ptrToPasswordManaged = (sbyte*) hglobalAnsi.ToPointer();
			int num2;
			try
			{
				num2 = Module1.dg(this.m_pCVPassword, ptrToPasswordManaged);
			}
			catch (Exception exception)
			{
				// Only the message survives; the original exception type and stack trace are
				// dropped.
				throw new ApplicationException(exception.Message);
			}
			Marshal.FreeHGlobal((IntPtr) ptrToPasswordManaged);
			return num2;
		}

		public int EncryptPassword(string r_szPasswordManaged, ref string encryptedPasswordManaged)
		{
			string szEncryptPasswordManaged = null;
			// Same as calling the three-argument overload with null as its last argument.
			return this.EncryptPassword(r_szPasswordManaged, ref encryptedPasswordManaged, szEncryptPasswordManaged);
		}

		public unsafe int SetEncryptedPassword(string r_szEncryptedPasswordManaged)
		{
			IntPtr hglobalAnsi = Marshal.StringToHGlobalAnsi(r_szEncryptedPasswordManaged);
			sbyte* ptrToEncryptedPassword = (sbyte*) hglobalAnsi.ToPointer();
			int num2;
			try
			{
				num2 = Module1.dk(this.m_pCVPassword, ptrToEncryptedPassword);
			}
			catch (Exception exception)
			{
				throw new ApplicationException(exception.Message);
			}
			Marshal.FreeHGlobal((IntPtr) ptrToEncryptedPassword);
			return num2;
		}

		public unsafe int comparePwd(string r_wszPasswordManaged)
		{
			IntPtr hglobalAnsi = Marshal.StringToHGlobalAnsi(r_wszPasswordManaged);
			sbyte* ptrToPasswordManaged = (sbyte*) hglobalAnsi.ToPointer();
			int num2;
			try
			{
				// Same marshal, call and free pattern as SetPassword, using dl.
				num2 = Module1.dl(this.m_pCVPassword, ptrToPasswordManaged);
			}
			catch (Exception exception)
			{
				throw new ApplicationException(exception.Message);
			}
			Marshal.FreeHGlobal((IntPtr) ptrToPasswordManaged);
			return num2;
		}

		public unsafe int compareEncPwd(string r_szEncryptedPasswordManaged)
		{
			IntPtr hglobalAnsi = Marshal.StringToHGlobalAnsi(r_szEncryptedPasswordManaged);
			sbyte* ptrToEncryptedPassword = (sbyte*) hglobalAnsi.ToPointer();
			int num2;
			try
			{
				num2 = Module1.dm(this.m_pCVPassword, ptrToEncryptedPassword);
			}
			catch (Exception exception)
			{
				throw new ApplicationException(exception.Message);
			}
			Marshal.FreeHGlobal((IntPtr) ptrToEncryptedPassword);
			return num2;
		}

		public unsafe int getLastError()
		{
			// df's result is cast to int before it is returned.
			return (int) Module1.df(this.m_pCVPassword);
		}
	}
}
