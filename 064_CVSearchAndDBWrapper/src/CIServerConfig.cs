/*
 * Holds four plain values for one client: a cloud ID, a server URL string, a client ID and a
 * client name. Every property reads and writes its backing field directly with no checks. Null
 * strings and any int, including zero or negative ones, are kept as given.
 */
namespace CVSearchAndDBWrapper
{
    public class CIServerConfig
    {
        private int _cloudID;
        private string _CIServerURL;
        private int _clientID;
        private string _clientName;

        public int CloudID
        {
            get
            {
                return _cloudID;
            }
            set
            {
                _cloudID = value;
            }
        }

        public string CIServerURL
        {
            get
            {
                return _CIServerURL;
            }
            set
            {
                _CIServerURL = value;
            }
        }

        public int ClientID
        {
            get
            {
                return _clientID;
            }
            set
            {
                _clientID = value;
            }
        }

        public string ClientName
        {
            get
            {
                return _clientName;
            }
            set
            {
                _clientName = value;
            }
        }
    }
}
