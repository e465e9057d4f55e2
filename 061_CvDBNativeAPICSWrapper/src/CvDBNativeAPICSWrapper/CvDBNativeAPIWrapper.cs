/*
 * Loads a native DLL once from the path that Utils supplies, binds two of its exports to
 * delegates, and exposes Decrypt and Encrypt, which call through those delegates. Init is the
 * entry point that Decrypt and Encrypt use. It calls LoadDllAndInitDelegates and marks the wrapper
 * initiated only when both delegates were bound, so a failed bind is retried on the next call.
 * UnLoadDll disposes the NativeDll and clears all four static fields, which lets a later Init load
 * it again. Exceptions during load, unload and init are passed to Utils.OnException.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using CvPInvoke;
using System.IO;

namespace CvDBNativeAPICSWrapper
{
    static class CvDBNativeAPIWrapper
    {
        public static void LoadDllAndInitDelegates()
        {
            try
            {
                // Returns early when a loaded NativeDll already exists, so repeated calls never
                // create a second instance.
                if (CvDBNativeAPIDll != null && CvDBNativeAPIDll.IsDllLoaded == true)
                {
                    return;
                }


                // Create base path
                String szDllPath = Path.Combine(Utils.GetPelveVelPath(), "CvDBNativeAPI.dll");
                CvDBNativeAPIDll = new NativeDll(szDllPath, true);

                // If loading failed, both delegates stay null, and Init then leaves Initiated
                // false.
                if (CvDBNativeAPIDll.IsDllLoaded == false)
                {
                    return;
                }

                // GetDelegate fills the ref field with a delegate for the named export; the field
                // keeps its old value if the export is not bound.
                CvDBNativeAPIDll.GetDelegate<DecryptMethod>("CVPassword_DecryptW", ref DecryptPassword);
                CvDBNativeAPIDll.GetDelegate<EncryptMethod>("CVPassword_EncryptW", ref EncryptPassword);
            }
            catch (Exception ex)
            {
                Utils.OnException(ex);
            }
        }

        public static void UnLoadDll()
        {
            try
            {
                if (CvDBNativeAPIDll == null || CvDBNativeAPIDll.IsDllLoaded == false)
                {
                    return;
                }

                if (CvDBNativeAPIDll != null)
                {
                    CvDBNativeAPIDll.Dispose();
                }

                // Resetting Initiated makes the next Init run LoadDllAndInitDelegates again
                // instead of returning early.
                Initiated = false;

                CvDBNativeAPIDll = null;
                DecryptPassword = null;
                EncryptPassword = null;
            }
            catch (Exception ex)
            {
                Utils.OnException(ex);
            }
        }

        public static void Init()
        {
            try
            {
                if (Initiated)
                {
                    return;
                }

                LoadDllAndInitDelegates();

                // True only when both exports were bound; otherwise the next call tries to load
                // again.
                Initiated = DecryptPassword != null && EncryptPassword != null;
            }
            catch (Exception ex)
            {
                Utils.OnException(ex);
            }
        }

        /// <summary>
        /// Returns true when the native function returns a nonzero status and false when it returns
        /// zero; the decrypted text is copied out in either case.
        /// </summary>
        public static bool Decrypt(string encrypted, ref string decrypted)
        {
            Init();
            int status = 0;

            // The capacity of 1024 characters is passed as psize so the native side knows how much
            // it may write; psize comes back by ref but is not read afterwards.
            StringBuilder clearPassword = new StringBuilder(1024);
            int psize = clearPassword.Capacity;
            
            status = DecryptPassword(encrypted, clearPassword, ref psize);

            decrypted = clearPassword.ToString();

            // Callers such as ValidateLicense treat true, meaning a nonzero native status, as
            // success.
            return (!(status == 0));  
        }

        public static bool Encrypt(string plain, ref string encrypted)
        {
            Init();

            int status = 0;

            // Encrypted output gets a 2048-character buffer, twice the size of the decrypt buffer,
            // and its capacity is passed the same way.
            StringBuilder encryptedPassword = new StringBuilder(2048);
            int psize = encryptedPassword.Capacity;

            status = EncryptPassword(plain, encryptedPassword, ref psize);
                      
            encrypted = encryptedPassword.ToString();

            return (!(status == 0));
        }

        // Declare a delegate for the native decrypt function.
        internal delegate int DecryptMethod(
              [In, MarshalAs(UnmanagedType.LPStr)]
            string encryptedPassword,
              [In, Out, MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder clearPassword,
              [In, Out]
             ref int sizeofbuffer);

        // Declare a delegate for the native encrypt function.
        internal delegate int EncryptMethod(
              [In, MarshalAs(UnmanagedType.LPWStr)]
            string clearPassword,
              [In, Out, MarshalAs(UnmanagedType.LPStr)]
            StringBuilder encryptedPassword,
              [In, Out]
            ref int sizeofbuffer);

        /// <summary>
        /// This static state is shared by every call in the AppDomain and changes only in
        /// LoadDllAndInitDelegates, Init and UnLoadDll.
        /// </summary>
        private static CvPInvoke.NativeDll CvDBNativeAPIDll = null;
        private static DecryptMethod DecryptPassword = null;
        private static EncryptMethod EncryptPassword = null;
        private static bool Initiated = false;
    }
}
