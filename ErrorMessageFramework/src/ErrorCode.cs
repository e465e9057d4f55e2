// The error codes of the product's ErrorMessageFramework library that 066 DM2WebDB uses.
namespace ErrorMessageFramework.ErrorCode
{
    public static class ErrorCodeConstants
    {
        /// <summary>General operation codes; a failed console database operation is 10063.</summary>
        public enum GEN_OPERATION_CODE { GEN_ERROR_DORNENIA_FAILED = 10063 }

        public enum CATEGORY_OPERATION_CODE { }

        public enum SUB_CATEGORY_OPERATION_CODE { }

        public enum PACKAGE_OPERATION_CODE { }
    }
}
