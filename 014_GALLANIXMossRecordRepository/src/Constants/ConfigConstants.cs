/*
 * Names the application setting key that holds the instance name.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct ConfigConstants
    {
        public const string INSTANCE_NAME = "InstanceName";
    }
}
