/*
 * An exception type that only forwards its integer error code to CVException.
 */
using GALLANIX.Moss.RecordRepository.Constants;



namespace GALLANIX.Moss.RecordRepository.Exceptions

{
    public class AuthenticationFailureException : CVException

    {



        public AuthenticationFailureException(int errorCode)

            : base(errorCode)

        {

        }



    }

}
