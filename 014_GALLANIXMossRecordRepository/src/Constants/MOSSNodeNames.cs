/*
 * Text constants, each equal to its own member name, for names such as RecordRouting, Fields,
 * Field, CHOICES, CHOICE and FillInChoice. Casing matters under ordinal comparison: CHOICE here is
 * upper case, unlike MOSSFieldType.CHOICE "Choice", and TRUE holds the upper-case text "TRUE", so
 * "true" would not match it.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct MOSSNodeNames
    {
        public const string RecordRouting = "RecordRouting";
        public const string Description = "Description";
        public const string Name = "Name";
        public const string Default = "Default";
        public const string Location = "Location";
        public const string ContentType = "ContentType";
        public const string Fields = "Fields";
        public const string Standard = "Standard";
        public const string ID = "ID";
        public const string Required = "Required";
        public const string TRUE = "TRUE";
        public const string DisplayName = "DisplayName";
        public const string Type = "Type";
        public const string NumLines = "NumLines";
        public const string Min = "Min";
        public const string Max = "Max";
        public const string Decimals = "Decimals";
        public const string Format = "Format";
        public const string LCID = "LCID";
        public const string CHOICES = "CHOICES";
        public const string Field = "Field";
        public const string FillInChoice = "FillInChoice";
        public const string CHOICE = "CHOICE";
        public const string MaxLength = "MaxLength";
    }
}
