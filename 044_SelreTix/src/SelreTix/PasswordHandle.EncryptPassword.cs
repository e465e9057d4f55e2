namespace SelreTix
{
	using System;
	using System.Runtime.InteropServices;

	public partial class PasswordHandle
	{
		/// <summary>
		/// Encrypts the password (with szEncryptPasswordManaged as the key when given) into a
		/// 2048-byte native buffer and returns the native result code.
		/// </summary>
		public unsafe int EncryptPassword(string r_szPasswordManaged, ref string encryptedPasswordManaged, string szEncryptPasswordManaged)
		{
			IntPtr hglobalAnsi = Marshal.StringToHGlobalAnsi(r_szPasswordManaged);
			IntPtr hglobalKey = Marshal.StringToHGlobalAnsi(szEncryptPasswordManaged);
			sbyte* encrypted = stackalloc sbyte[2048];
			int num2;
			try
			{
				num2 = Module1.dh(this.m_pCVPassword, (sbyte*) hglobalAnsi.ToPointer(), encrypted, 2048, (sbyte*) hglobalKey.ToPointer());
			}
			catch (Exception exception)
			{
				throw new ApplicationException(exception.Message);
			}
			encryptedPasswordManaged = new string(encrypted);
			Marshal.FreeHGlobal(hglobalAnsi);
			Marshal.FreeHGlobal(hglobalKey);
			return num2;
		}
	}
}
