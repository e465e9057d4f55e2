// Stand-in for Analysis Services' management library (AMO, Microsoft.AnalysisServices): the server
// object that 071_LorroRix connects with. Connect opens a TCP connection to the instance's port; a
// server that cannot be reached raises ConnectionException as AMO does. This stand-in holds no XMLA
// client, so a reachable server is refused with the same exception rather than given made-up data.
using System;
using System.Net.Sockets;

namespace Microsoft.AnalysisServices
{
    public class ConnectionException : Exception
    {
        public ConnectionException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The parts of an AMO connection string the stand-in reads.</summary>
    public class ConnectionInfo
    {
        public string ConnectionString;
        public string Server;
        public int Port;
        public int Timeout = 15;

        public ConnectionInfo(string connectionString)
        {
            ConnectionString = connectionString;
            string dataSource = "localhost";
            foreach (string pair in connectionString.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                string key = pair.Substring(0, eq).Trim();
                string value = pair.Substring(eq + 1).Trim();
                if (string.Equals(key, "Data Source", StringComparison.OrdinalIgnoreCase)) dataSource = value;
                else if (string.Equals(key, "Connect Timeout", StringComparison.OrdinalIgnoreCase)) Timeout = int.Parse(value);
            }
            // host, host:port or host\instance; a named instance is found through the redirector port.
            int slash = dataSource.IndexOf('\\');
            Port = slash < 0 ? 2383 : 2382;
            Server = slash < 0 ? dataSource : dataSource.Substring(0, slash);
            int colon = Server.LastIndexOf(':');
            if (colon > 0)
            {
                Port = int.Parse(Server.Substring(colon + 1));
                Server = Server.Substring(0, colon);
            }
        }
    }

    public class Server
    {
        public string SessionID;
        public string Version;
        public bool Connected;
        public ConnectionInfo ConnectionInfo;
        public DatabaseCollection Databases = new DatabaseCollection();
        public RoleCollection Roles = new RoleCollection();

        public void Connect(string connectionString)
        {
            ConnectionInfo = new ConnectionInfo(connectionString);
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    if (!client.ConnectAsync(ConnectionInfo.Server, ConnectionInfo.Port).Wait(ConnectionInfo.Timeout * 1000))
                        throw new TimeoutException("No answer within " + ConnectionInfo.Timeout + " seconds.");
                }
                catch (Exception e)
                {
                    Exception cause = e is AggregateException ? e.InnerException : e;
                    throw new ConnectionException("Cannot connect to Analysis Services at " + ConnectionInfo.Server + ":" + ConnectionInfo.Port + ".", cause);
                }
            }
            throw new ConnectionException("The server " + ConnectionInfo.Server + ":" + ConnectionInfo.Port + " answered, but this stand-in has no XMLA client to open a session.", null);
        }

        public void Disconnect(bool endSession)
        {
            Connected = false;
            SessionID = null;
        }

        public void Restore(RestoreInfo restoreInfo)
        {
            throw new NotSupportedException("Restore needs an open XMLA session.");
        }

        public override string ToString()
        {
            return ConnectionInfo == null ? "" : ConnectionInfo.Server;
        }
    }
}
