namespace GALLANIX.Moss.RecordRepository.Exceptions
{
    /// <summary>An error of this library, carrying one of the ErrorCodes numbers.</summary>
    public class CVException : System.Exception
    {
        public int ErrorCode;

        public CVException(int errorCode)
            : base("Record repository error " + errorCode)
        {
            ErrorCode = errorCode;
        }
    }
}
