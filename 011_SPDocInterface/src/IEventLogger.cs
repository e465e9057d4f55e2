using System;
using System.Runtime.InteropServices;

namespace SPDocInterface
{
    [Guid("08B1B907-EB89-41cd-9AF2-6A6D49C0BF3A")]
    public interface IEventLogger
    {
        /// <summary>
        /// argList fills placeholders in sMessage, so the message must hold format placeholders
        /// that match it.
        /// </summary>
        void Debug(int iDebugLevel, string sMethodName, string sMessage, params object[] argList);

        // NOTE: we need this method called because there is a DLLImport bug in some version of .NET
        // that causes a crash and force from DLLs to call their constructor.  We need us to call initialize.
        void Initialize(int iAppType, string sAppName, string sInstance, string sBinDirectory, long lJobID, int iDebugLevel);

        /// <summary>
        /// Builds the method label used in log lines.
        /// </summary>
        string GetMethodName(string sClassName, string sMethodName);
    }
}
