/*
 * Two operation modes, 1 and 2; an unset int 0 matches neither.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct OperationMode
    {
        public const int GALAXY_MODE = 1;
        public const int STANDALONE_MODE = 2;
    }
}
