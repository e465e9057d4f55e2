/*
 * Maps a network share for the life of an object using the given credentials. The constructor
 * calls WNetAddConnection2 and, on a nonzero result, looks the code up in a static message table
 * and throws a Win32Exception. Dispose or the finalizer later calls WNetCancelConnection2 with the
 * stored share name, so callers construct the object, work on the share, then dispose it. A static
 * helper returns the text output of "net use".
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;


namespace DM2WebLib.UnManagedWrappers
{
    public class NetworkConnection : IDisposable
    {
        /// <summary>
        /// Win32 error codes that the mpr.dll connection calls can return; each is paired with
        /// readable text in ERROR_LIST.
        /// </summary>
        const int ERROR_ACCESS_DENIED = 5;
        const int ERROR_ALREADY_ASSIGNED = 85;
        const int ERROR_BAD_DEVICE = 1200;
        const int ERROR_BAD_NET_NAME = 67;
        const int ERROR_BAD_PROVIDER = 1204;
        const int ERROR_CANCELLED = 1223;
        const int ERROR_EXTENDED_ERROR = 1208;
        const int ERROR_INVALID_ADDRESS = 487;
        const int ERROR_INVALID_PARAMETER = 87;
        const int ERROR_INVALID_PASSWORD = 1216;
        const int ERROR_MORE_DATA = 234;
        const int ERROR_NO_MORE_ITEMS = 259;
        const int ERROR_NO_NET_OR_BAD_PATH = 1203;
        const int ERROR_NO_NETWORK = 1222;
        const int ERROR_ALREADY_ASSIGNED_WITH_DIFFERENT_CREDENTIAL = 1219;
        const int ERROR_BAD_PROFILE = 1206;
        const int ERROR_CANNOT_OPEN_PROFILE = 1205;
        const int ERROR_DEVICE_IN_USE = 2404;
        const int ERROR_NOT_CONNECTED = 2250;
        const int ERROR_OPEN_FILES = 2401;

        private struct NetworkConnectionError
        {
            public int num;
            public string message;
            public NetworkConnectionError(int num, string message)
            {
                this.num = num;
                this.message = message;
            }
        }

        /// <summary>
        /// Code-to-message table searched in order with FirstOrDefault, so the first entry with a
        /// matching code wins; a code absent from the table falls back to numeric text in the
        /// constructor.
        /// </summary>
        private static NetworkConnectionError[] ERROR_LIST = new NetworkConnectionError[]{
                new NetworkConnectionError(ERROR_ACCESS_DENIED, "Error: Access Denied"),
                new NetworkConnectionError(ERROR_ALREADY_ASSIGNED, "Error: Already Assigned"),
                new NetworkConnectionError(ERROR_BAD_DEVICE, "Error: Bad Device"),
                new NetworkConnectionError(ERROR_BAD_NET_NAME, "Error: Bad Net Name"),
                new NetworkConnectionError(ERROR_BAD_PROVIDER, "Error: Bad Provider"),
                new NetworkConnectionError(ERROR_CANCELLED, "Error: Cancelled"),
                new NetworkConnectionError(ERROR_EXTENDED_ERROR, "Error: Extended Error"),
                new NetworkConnectionError(ERROR_INVALID_ADDRESS, "Error: Invalid Address"),
                new NetworkConnectionError(ERROR_INVALID_PARAMETER, "Error: Invalid Parameter"),
                new NetworkConnectionError(ERROR_INVALID_PASSWORD, "Error: Invalid Password"),
                new NetworkConnectionError(ERROR_MORE_DATA, "Error: More Data"),
                new NetworkConnectionError(ERROR_NO_MORE_ITEMS, "Error: No More Items"),
                new NetworkConnectionError(ERROR_NO_NET_OR_BAD_PATH, "Error: No Net Or Bad Path"),
                new NetworkConnectionError(ERROR_NO_NETWORK, "Error: No Network"),
                new NetworkConnectionError(ERROR_BAD_PROFILE, "Error: Bad Profile"),    
                new NetworkConnectionError(ERROR_CANNOT_OPEN_PROFILE, "Error: Cannot Open Profile"),    
                new NetworkConnectionError(ERROR_DEVICE_IN_USE, "Error: Device In Use"),    
                new NetworkConnectionError(ERROR_EXTENDED_ERROR, "Error: Extended Error"),    
                new NetworkConnectionError(ERROR_NOT_CONNECTED, "Error: Not Connected"),    
                new NetworkConnectionError(ERROR_OPEN_FILES, "Error: Open Files"),
                new NetworkConnectionError(ERROR_ALREADY_ASSIGNED_WITH_DIFFERENT_CREDENTIAL,"Error: Connected with different credentail")
        };

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        public NetworkConnection(string networkName, NetworkCredential credentials)
        {
            _networkName = networkName;

            NetResource netResource = new NetResource
            {
                Scope = ResourceScope.GlobalNetwork,
                ResourceType = ResourceType.Disk,
                DisplayType = ResourceDisplaytype.Share,
                RemoteName = networkName
            };
            
            var result=1 ;
            var userName = string.IsNullOrEmpty(credentials.Domain) ? credentials.UserName : string.Format(@"{0}\{1}", credentials.Domain, credentials.UserName); 
            // A result of 0 means the connection was made; any other value is a Win32 error code.
            result = WNetAddConnection2(netResource, credentials.Password, userName, 0);
            if (result != 0)
            {
                // FirstOrDefault on a struct array returns a default entry with a null message
                // when nothing matches, so e.g. code 53 yields "Error code:53" while 1219 yields
                // the different-credential text.
                var err = ERROR_LIST.FirstOrDefault(item => item.num == result);
                // The object already exists even though the constructor throws, so without this
                // its finalizer would run Dispose(false) and cancel a connection this instance
                // never made.
                GC.SuppressFinalize(this);
                throw new Win32Exception(result, string.Format("Unable to connect to {0}. {1}", networkName, (err.message != null ? err.message : "Error code:" + result)));
            }
        }
        ~NetworkConnection()
        {
            Dispose(false);
        }

        /// <summary>
        /// Runs a command through cmd.exe /C with no window and redirected output, waits up to
        /// timeout milliseconds, then reads all standard output and reports the process exit code
        /// through exitCode.
        /// </summary>
        private static string ExecuteCommand(string command, int timeout, out int exitCode)
        {
            var result=string.Empty;
            var processInfo = new ProcessStartInfo("cmd.exe", "/C " + command)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = @"C:\",
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            };

            var process = new Process { StartInfo = processInfo };
            process.Start();
            process.WaitForExit(timeout);
            result = process.StandardOutput.ReadToEnd();
            exitCode = process.ExitCode;
            process.Close();
            return result;
        }
        
        /// <summary>
        /// Returns the text printed by "net use", which lists current network connections, allowing
        /// 500 ms for it; the exit code is discarded.
        /// </summary>
        public static string getAllNetworks()
        {
            int exitCode=0;
            return ExecuteCommand("net use", 500, out exitCode);
        }
        private string _networkName;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the explicit and finalizer paths cancel the connection; force true drops it even
        /// when files on it are still open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            WNetCancelConnection2(_networkName, 0, true);
        }
    }


}
