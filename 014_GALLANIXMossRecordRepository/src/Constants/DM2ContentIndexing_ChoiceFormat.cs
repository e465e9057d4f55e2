/*
 * Integer codes for choice display formats, ordered like MOSSChoiceFieldFormat, with 3 for
 * unknown.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct DM2ContentIndexing_ChoiceFormat
    {
        public const int CHOICE_FORMAT_Dropdown = 0;
        public const int CHOICE_FORMAT_RadioButtons = 1;
        public const int CHOICE_FORMAT_ItemCheckBox = 2;
        public const int CHOICE_FORMAT_UnKnown = 3;
    }
}
