/*
 * Four enums give number codes for a column's content type and for its choice, date and URL
 * display formats. Each enum closes with an Undefined member one past its last real code.
 */
namespace CV
{
    // Codes of a records-center column's type and display formats. The numbers follow the
    // int-constant structs of the record repository library (DM2ContentIndexing_ContentTypeEnum,
    // _ChoiceFormat, _DateTimeFormat, _URLFormat), which keep the same order.

    public enum DM2ContentIndexing_CONTENT_TYPE
    {
        /// <summary>
        /// Every value is explicit, so moving a member keeps its number. Casting an int outside 0
        /// to 11 gives an unnamed enum value rather than an error.
        /// </summary>
        DM2ContentIndexing_CONTENT_TYPE_Choice = 0,
        DM2ContentIndexing_CONTENT_TYPE_Currency = 1,
        DM2ContentIndexing_CONTENT_TYPE_DateTime = 2,
        DM2ContentIndexing_CONTENT_TYPE_Note = 3,
        DM2ContentIndexing_CONTENT_TYPE_URL = 4,
        DM2ContentIndexing_CONTENT_TYPE_MultiChoice = 5,
        DM2ContentIndexing_CONTENT_TYPE_Boolean = 6,
        DM2ContentIndexing_CONTENT_TYPE_LookupType = 7,
        DM2ContentIndexing_CONTENT_TYPE_LookupMulti = 8,
        DM2ContentIndexing_CONTENT_TYPE_Number = 9,
        DM2ContentIndexing_CONTENT_TYPE_Text = 10,
        DM2ContentIndexing_CONTENT_TYPE_Undefined = 11
    }

    public enum DM2ContentIndexing_CHOICE_FORMAT
    {
        DM2ContentIndexing_CHOICE_FORMAT_Dropdown = 0,
        DM2ContentIndexing_CHOICE_FORMAT_RadioButtons = 1,
        DM2ContentIndexing_CHOICE_FORMAT_CHECKBOX = 2,
        DM2ContentIndexing_CHOICE_FORMAT_Undefined = 3
    }

    public enum DM2ContentIndexing_DATE_FORMAT
    {
        DM2ContentIndexing_DATE_FORMAT_DateTime = 0,
        DM2ContentIndexing_DATE_FORMAT_DateOnly = 1,
        DM2ContentIndexing_DATE_FORMAT_Undefined = 2
    }

    /// <summary>
    /// Its Undefined member has a leading underscore and the shorter DM2_URL_FORMAT prefix, unlike
    /// the other three enums.
    /// </summary>
    public enum DM2_URL_FORMAT
    {
        DM2_URL_FORMAT_Hyperlink = 0,
        DM2_URL_FORMAT_Image = 1,
        _DM2_URL_FORMAT_Undefined = 2
    }
}
