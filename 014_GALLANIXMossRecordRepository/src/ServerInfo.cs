/*
 * Holds what is known about one server: the URL passed to the constructor, its type, version, list
 * service URL and access credential. The last four are plain settable properties. The URL is fixed
 * at construction and is read back only through ToString, which returns it in place of a type
 * name.
 */
using System;



using System.Net;



namespace GALLANIX.Moss.RecordRepository

{
    class ServerInfo

    {

        string _url = null;

        string _serverType = null;

        string _serverVer = null;

        string _listServiceURL = null;

        NetworkCredential _nwCredential = null;



        public ServerInfo(string URL)

        {

            // A null or empty URL leaves _url null, so ToString then returns null, not an empty
            // string.
            if (!String.IsNullOrEmpty(URL))

            {

                _url = URL;

            }

        }



        public string ServerType

        {

            get

            {

                return _serverType;

            }

            set 

            {

                _serverType = value;

            }

        }



        public string ServerVersion

        {

            get 

            { 

                return _serverVer;

            }

            set 

            { 

                _serverVer = value;

            }

        }



        public string ListServiceURL

        {

            get 

            {

                return _listServiceURL;

            }

            set 

            {   

                _listServiceURL = value;

            }

        }



        public NetworkCredential AccessObj

        {

            get 

            {   

                // Returns the stored reference, so changes made to the returned credential are
                // seen through this object.
                return _nwCredential;

            }

            set 

            {

                _nwCredential = value;

            }

        }



        public override string ToString()

        {

            base.ToString();

            return _url;

        }



        public void printServerInformation(int logLevel)

        {

        }

    }

}
