/*
 * Holds server and connection settings behind CVSearchAndDBParams, which forwards to it. The class
 * is internal, and its properties are auto-properties with no checks.
 */
using System;
using System.Text;

namespace CVSearchAndDBWrapper
{
    class ServerParams
    {
        /// <summary>
        /// BasePort starts at 13000 and ResultXMLFolder at ResultXMLs. The restore folder, output
        /// folder and both connection strings start empty, while FastServer, Domain, Host,
        /// DM2StagingPath and WebClientHostName stay null until set.
        /// </summary>
        public ServerParams() {
            BasePort = 13000;
            RestoreFolder = String.Empty;
            OutputFolder = String.Empty;
            ResultXMLFolder = "ResultXMLs";
            DM2ConnectString = String.Empty;
            CSConnectString = String.Empty;
        }
        public int BasePort
        {
            get; set;
        }
        public string FastServer
        {
            get; set;
        }
        public string RestoreFolder
        {
            get; set;
        }
        public string Domain
        {
            get; set;
        }
        public string Host
        {
            get; set;
        }
        public string OutputFolder
        {
            get; set;
        }
        public string ResultXMLFolder
        {
            get;
            set;
        }

        public string DM2ConnectString {
            get;
            set;
        }

        public string CSConnectString {
            get;
            set;
        }

        public string DM2StagingPath
        {
            get;
            set;
        }

        public string WebClientHostName {
            get;
            set;
        }

        /// <summary>
        /// Lists only FastServer, RestoreFolder, Domain and BasePort; the connection strings, the
        /// output and result XML folders, the host and the staging path are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder paramsInfo = new StringBuilder();
            paramsInfo.Append(" ServerParams:  ");
            paramsInfo.AppendFormat(" FastServer: [{0}]", FastServer);
            paramsInfo.AppendFormat(" RestoreFolder: [{0}]", RestoreFolder);
            paramsInfo.AppendFormat(" Domain: [{0}]", Domain);
            paramsInfo.AppendFormat(" Fast Base Port: [{0}]", BasePort.ToString());
            return paramsInfo.ToString();
        }
    }
}
