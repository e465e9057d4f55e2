/*
 * Reads string values from HKEY_LOCAL_MACHINE under SOFTWARE and the branch named by cvKey. Values
 * come either from an instance's section below Galaxy or from a subkey below GalaxyInstaller. Both
 * static methods open keys read-only, never create or write them, and return an empty string when
 * the key is missing.
 */
using System;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using DM2WebLib.Utils;

namespace DM2WebLib
{
    public class RegistryUtils
    {
        private const string SoftwareKey = @"SOFTWARE";
        private const string cvKey = @"PelveVel Systems";
        private const string galaxyKey = @"Galaxy";
        private const string galaxyInstallerKey = @"GalaxyInstaller";
        private const string HKEY_LOCAL_MACHINE = @"HKEY_LOCAL_MACHINE";

        /// <summary>
        /// The only constructor is private, so callers use the static methods and cannot create
        /// instances.
        /// </summary>
        private RegistryUtils(String location)
        {
        }

        /// <summary>
        /// OpenSubKey opens the path under HKLM read-only and does not create it. Any
        /// failure is swallowed and gives an empty string.
        /// </summary>
        public static string readRegistry(string _instanceName, string _sectionName, string _regKey) 
        {
            String res = string.Empty;
            RegistryKey key = null;
            try
            {

                // For example, instance "Instance001" and section "EventManager" give
                // SOFTWARE\{cvKey}\Galaxy\Instance001\EventManager.
                string path = SoftwareKey + "\\" + cvKey + "\\" + galaxyKey + "\\" + _instanceName + "\\" + _sectionName;
                key = Registry.LocalMachine.OpenSubKey(path);
                if (key != null)
                {
                    // Convert.ToString turns a missing value into an empty string, and returns
                    // non-string values such as DWORDs as their text form.
                    res = Convert.ToString(key.GetValue(_regKey));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing the key in finally releases the handle even when the read throws.
                if (key != null)
                    key.Close();
            }
            return res;
        }

        public static string readInstallerRegistryValue(string subKeyPath, string keyName)
        {
            string valueRead = string.Empty;
            RegistryKey key = null;
            EvDebugDM2Wrapper logger = null;
            
            try
            {
                logger = LogUtil.getLogger();
                string miscRegistryKey = string.Format("{0}\\{1}\\{2}", SoftwareKey, cvKey, galaxyInstallerKey);
                string fProductRegistryPath = string.Format("{0}\\{1}", miscRegistryKey, subKeyPath);
                
                // The HKEY_LOCAL_MACHINE prefix only goes into log messages. OpenSubKey below
                // takes the path relative to LocalMachine.
                string fullfProductRegistryPath = string.Format("{0}\\{1}", HKEY_LOCAL_MACHINE, fProductRegistryPath);
                logger.DebugLvl("RegistryUtils::readInstallerRegistryValue()", 4, "Opening key [{0}]", fullfProductRegistryPath);

                key = Registry.LocalMachine.OpenSubKey(fProductRegistryPath);
                if (key != null)
                {
                    logger.DebugLvl("RegistryUtils::readInstallerRegistryValue()", 4, "Reading registry:[{0}] at path {1}", keyName, fullfProductRegistryPath);
                    valueRead = Convert.ToString(key.GetValue(keyName));
                    logger.DebugLvl("RegistryUtils::readInstallerRegistryValue()", 4, "Return value [{0}] after reading key [{1}] at path [{2}]", valueRead, keyName, fullfProductRegistryPath);
                }
                else
                {
                    logger.DebugLvl("RegistryUtils::readInstallerRegistryValue()", 4, "Opening key [{0}] failed.", fullfProductRegistryPath);
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller still gets a string rather
                // than an exception.
                logger.logException("RegistryUtils::readInstallerRegistryValue()", ex);
            }
            return valueRead;
        }
    }
}
