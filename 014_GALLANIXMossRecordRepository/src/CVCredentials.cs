/*
 * Keeps a user name, password and domain together in one NetworkCredential. Whichever setter runs
 * first creates that credential, so the three setters fill the same object in any order.
 * NetworkObj hands out the stored object itself rather than a new one.
 */
using System.Net;



namespace GALLANIX.Moss.RecordRepository

{
    /// <summary>

    /// This class stores the credentials for the record

    /// </summary>

    public class CVCredentials

    {

        //Stores the GALLANIX Username credentisl

        NetworkCredential _nwcredential;



        public CVCredentials()

        {

        }



        public string UserName

        {

            set

            {

                if (_nwcredential == null)

                {

                    _nwcredential = new NetworkCredential();

                }

                _nwcredential.UserName = value;

            }

            get

            {

                // Reading before any setter has run dereferences a null field and throws
                // NullReferenceException. The Password and Domain getters behave the same way.
                return _nwcredential.UserName;

            }

        }



        public string Password

        {

            set

            {

                if (_nwcredential == null)

                {

                    _nwcredential = new NetworkCredential();

                }

                _nwcredential.Password = value;

            }

            get

            {

                return _nwcredential.Password;

            }

        }



        public string Domain

        {

            set

            {

                if (_nwcredential == null)

                {

                    _nwcredential = new NetworkCredential();

                }

                _nwcredential.Domain = value;

            }

            get

            {

                return _nwcredential.Domain;

            }

        }



        public NetworkCredential NetworkObj

        {

            get

            {

                // Null until one of the setters has run. After that it is the same instance each
                // time, so later setter calls change what earlier callers already hold.
                return _nwcredential;

            }

            set

            {

            }

        }

    }

}
