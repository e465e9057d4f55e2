/*
 * Integer codes for date display: 0 date and time, 1 date only, 2 unknown.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct DM2ContentIndexing_DateTimeFormat
    {
        public const int DATE_TIME_FORMAT_DateTime = 0;
        public const int DATE_TIME_FORMAT_DateOnly = 1;
        public const int DATE_TIME_FORMAT_UnKnown = 2;
    }
}
