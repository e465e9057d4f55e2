/*
 * Holds the error code 1000 for an empty user name or password.
 */
using System;





namespace GALLANIX.Moss.RecordRepository.Exception.Constants

{
    public class ErrorCodes

    {

        public const int EMPTY_USERNAME_OR_PASSWORD = 1000;



        public ErrorCodes()

        {

        }

    }

}
