/*
 * Text names for the three choice display formats, plus a marker value for an unrecognised format.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct MOSSChoiceFieldFormat
    {
        public const string dropDownFormat = "Dropdown";
        public const string radioButtonFormat = "RadioButtons";
        public const string itemCheckBoxFormat = "ItemCheckBox";
        public const string UnknownChoiceFormat = "UnknownChoiceFormat";
    }
}
