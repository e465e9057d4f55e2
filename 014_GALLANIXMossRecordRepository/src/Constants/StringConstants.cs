/*
 * The application name, plus key names for server type and server version.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct StringConstants
    {
        public const string APPLICATION_NAME = "RecordsManagement";

        public const string SERVER_TYPE = "ServerType";
        public const string SERVER_VERSION = "ServerVersion";
    }
}
