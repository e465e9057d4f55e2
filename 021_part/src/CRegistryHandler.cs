/*
 * Reads and writes values under HKEY_LOCAL_MACHINE, and the PermitOnly attribute limits the
 * class's registry access to HKEY_LOCAL_MACHINE\SOFTWARE. Each method opens or creates the named
 * subkey, stores the handle in m_regKey in place of the previous one, and reports the outcome as a
 * bool instead of throwing. Boolean writes go through the integer writer as 1 or 0.
 */
using System;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Collections;

[RegistryPermissionAttribute(SecurityAction.PermitOnly, 
     All = @"HKEY_LOCAL_MACHINE\SOFTWARE")]
class CRegistryHandler
{
    // Fields
    private RegistryKey m_regKey;

    // Constructors
    public CRegistryHandler()
    {
    }

    // Methods
    public bool GetRegistryStringValue(string sRegKey, string sRegValue, ref string sRegData)
    {
        // OpenSubKey opens the key read-only and gives null when the key does not exist, which
        // becomes a false result.
        this.m_regKey = Registry.LocalMachine.OpenSubKey(sRegKey);
        if (this.m_regKey == null)
        {
            return false;
        }
        // The "as string" cast gives null for non-string values such as a DWORD, so those read as
        // failure, just like a missing value or an empty string.
        sRegData = this.m_regKey.GetValue(sRegValue) as string;
        if (sRegData == null)
        {
            return false;
        }
        if (sRegData.Length == 0)
        {
            return false;
        }
        return true;
    }

    public bool SetRegistryBoolValue(string sRegKey, string sRegValue, bool bRegData)
    {
        // True is written as 1 and false as 0.
        return this.SetRegistryLongValue(sRegKey, sRegValue, bRegData ? 1 : 0);
    }

    public bool SetRegistryLongValue(string sRegKey, string sRegValue, int bRegData)
    {
        this.m_regKey = Registry.LocalMachine.CreateSubKey(sRegKey);
        if (this.m_regKey == null)
        {
            return false;
        }
        // The integer is passed as its decimal text with the DWord kind stated explicitly, so
        // SetValue stores it as a number; for example, 1 is passed as "1".
        this.m_regKey.SetValue(sRegValue, Convert.ToString(bRegData), RegistryValueKind.DWord);
        return true;
    }

    public bool SetRegistryStringValue(string sRegKey, string sRegValue, string sRegData)
    {
        this.m_regKey = Registry.LocalMachine.CreateSubKey(sRegKey);
        if (this.m_regKey == null)
        {
            return false;
        }
        this.m_regKey.SetValue(sRegValue, sRegData);
        return true;
    }

    public bool SetRegistryMultiStringValue(string sRegKey, string sRegValue, ArrayList arrayList)
    {
        int num1;
        string[] textArray1 = null;
        // The array is sized before the empty check, so an empty list returns false without
        // creating the key.
        textArray1 = new string[arrayList.Count];
        if (arrayList.Count == 0)
        {
            return false;
        }
        for (num1 = 0; num1 < arrayList.Count; num1++)
        {
            // List elements that are not strings become null entries in the array.
            textArray1[num1] = arrayList[num1] as string;
        }
        this.m_regKey = Registry.LocalMachine.CreateSubKey(sRegKey);
        if (this.m_regKey == null)
        {
            return false;
        }
        this.m_regKey.SetValue(sRegValue, textArray1);
        return true;
    }

    public bool GetRegistryLongValue(string sRegKey, string sRegValue, ref string sRegData)
    {
        this.m_regKey = Registry.LocalMachine.OpenSubKey(sRegKey);
        if (this.m_regKey == null)
        {
            return false;
        }
        // Convert.ToString turns a missing value (null) into an empty string, which the length
        // check below rejects; a DWORD of 1 comes back as "1".
        sRegData = Convert.ToString(this.m_regKey.GetValue(sRegValue));
        if (sRegData == null)
        {
            return false;
        }
        if (sRegData.Length == 0)
        {
            return false;
        }
        return true;
    }
}
