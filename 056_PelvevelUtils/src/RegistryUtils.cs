using System;
using Microsoft.Win32;

namespace Pelvevel.Utils
{
	public class RegistryUtils
	{
		private RegistryUtils(String location)
		{	
		}

		
		public static string readRegistry(string _instanceName,string _sectionName,string _regKey)
		{
			string strRegistryValue = "";
			RegistryKey rkCommCellInfo = null;
			try
			{   
				string strBackslash = @"\";
				string productfolder = "SOFTWARE";
				string vendorfolder = "PelveVel Systems";
				string appfolder = "Galaxy";
			
				string productidentifier =  productfolder+ strBackslash +vendorfolder+ strBackslash +appfolder+ strBackslash+_instanceName+strBackslash+_sectionName;
				// CreateSubKey opens the key under HKLM and creates it if it is missing, so this
				// needs write access. Without that access it throws, and the method returns "".
				rkCommCellInfo = Registry.LocalMachine.CreateSubKey(productidentifier);

				if (rkCommCellInfo != null)
				{
					// A missing value converts to "", so an absent value and a failed read both
					// give an empty string.
					strRegistryValue = Convert.ToString(rkCommCellInfo.GetValue(_regKey));
				}
				
			}
			catch (Exception e)
			{
				System.Console.Out.WriteLine(e.StackTrace);
			}
			finally
			{
				if (rkCommCellInfo != null)
				{
					rkCommCellInfo.Close();
				}
			}

			return strRegistryValue;
		}
	}
}
