using System.IO;
using System.Xml;
using GALLANIX.Moss.RecordRepository;
using ManagedLogging;
using Pelvevel.MOSS.RecordsManagement;
using Xunit;

namespace Tests.GALLANIXMossRecordRepository
{
    public class MossHelperTests
    {
        private static bool Parse(string xml, out bool required, out Field field)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            required = false;
            field = new Field();
            return new MOSSHelper().ParseFieldNode(doc.DocumentElement, ref required, ref field, new ManagedLogger(true));
        }

        [Fact]
        public void ColumnTypesMapBothWays()
        {
            Assert.Equal("DM2ContentIndexing_CONTENT_TYPE_Note", MOSSHelper.ConvertMossTypeToDM2Type("Note"));
            Assert.Equal("Note", MOSSHelper.ConvertDM2TypeToMossType("DM2ContentIndexing_CONTENT_TYPE_Note"));
            Assert.Equal("Lookup", MOSSHelper.ConvertMossTypeToDM2Type("Lookup"));
            Assert.Equal("URL", MOSSHelper.ConvertDM2EnumToMOSSType(MOSSHelper.ConvertMossTypetoDM2Enum("URL")));
            Assert.Equal("Unknown", MOSSHelper.ConvertDM2EnumToMOSSType(MOSSHelper.ConvertMossTypetoDM2Enum("User")));
            Assert.Equal("Unknown", MOSSHelper.ConvertDM2EnumToMOSSType(99));
        }

        [Fact]
        public void FormatsMapBothWays()
        {
            Assert.Equal("RadioButtons", MOSSHelper.ConvertDM2EnumToMossChoiceFormat(MOSSHelper.ConvertMossChoiceFormatToDM2Enum("RadioButtons")));
            // a check-box choice is shown as a drop-down
            Assert.Equal("Dropdown", MOSSHelper.ConvertDM2EnumToMossChoiceFormat(MOSSHelper.ConvertMossChoiceFormatToDM2Enum("ItemCheckBox")));
            Assert.Equal("DateOnly", MOSSHelper.ConvertDM2EnumToMossDateTimeformat(MOSSHelper.ConvertMossDateFormatToDM2Enum("DateOnly")));
            Assert.Equal("UnknownDateformat", MOSSHelper.ConvertDM2EnumToMossDateTimeformat(MOSSHelper.ConvertMossDateFormatToDM2Enum("x")));
            Assert.Equal("Image", MOSSHelper.ConvertDM2EnumToMossURLformat(MOSSHelper.ConvertMossURLFormatToDM2Enum("Image")));
        }

        [Fact]
        public void RequiredChoiceColumnIsDescribed()
        {
            bool create = Parse("<Field Type=\"MultiChoice\" Required=\"TRUE\" Name=\"Dept\" DisplayName=\"Department\" FillInChoice=\"TRUE\">"
                + "<Default>HR</Default><CHOICES><CHOICE>HR</CHOICE><CHOICE>IT</CHOICE></CHOICES></Field>", out bool required, out Field field);
            Assert.True(create && required);
            Assert.Equal("Department", field.Name);
            Assert.Equal(MOSSHelper.ConvertMossTypetoDM2Enum("MultiChoice"), field.CVType);
            Assert.Equal(new[] { "HR", "IT" }, field.choiceColumn.possibleValues);
            Assert.Equal("HR", field.choiceColumn.defaultChoice);
            Assert.True(field.choiceColumn.allowFillInChoices);
            Assert.Equal("ItemCheckBox", field.choiceColumn.uiFormat);
        }

        [Fact]
        public void NumberLimitsAreReadBeforeAndAfterRequired()
        {
            Parse("<Field Min=\"1\" Type=\"Number\" Required=\"TRUE\" Name=\"N\" DisplayName=\"N\" Max=\"9\" Decimals=\"2\"><Default>5</Default></Field>", out bool required, out Field field);
            Assert.True(field.numberColumn.isNumericMinSpecified);
            Assert.Equal(1f, field.numberColumn.numericMin);
            Assert.True(field.numberColumn.isNumericMaxSpecified);
            Assert.Equal(9f, field.numberColumn.numericMax);
            Assert.Equal(2, field.currencyColumn.currencyDecimals);
            Assert.Equal(5f, field.numberColumn.defaultValue);
        }

        [Theory]
        [InlineData("<Field Type=\"Text\" Required=\"TRUE\" Name=\"Title\" DisplayName=\"Title\" MaxLength=\"5\"/>", true, false)]
        [InlineData("<Field Type=\"Text\" Name=\"T\" DisplayName=\"T\" MaxLength=\"5\"/>", true, false)]
        [InlineData("<Field Type=\"User\" Required=\"TRUE\" Name=\"Owner\" DisplayName=\"Owner\"/>", false, true)]
        public void SystemOptionalAndUnsupportedColumns(string xml, bool create, bool required)
        {
            Assert.Equal(create, Parse(xml, out bool found, out Field field));
            Assert.Equal(required, found);
        }

        [Fact]
        public void SubmissionWithoutARecordsCenterEndsInError()
        {
            string file = Path.GetTempFileName();
            Assert.Equal(1, AgentHost.ConsoleCommands.RecordsSubmit(new[] { "http://127.0.0.1:9/_vti_bin/officialfile.asmx", file, "Document", "http://srv/doc.txt", "user", "Title=t" }));
        }
    }
}
