/*
 * Parses a list's stored field XML into typed field objects. A Calculated field must come back as
 * CvSPFieldCalculated, with its formula text and its Format attribute kept as given.
 */
using System;
using SPDirectDip;
using Xunit;

namespace Tests.SPDirectDip
{
    // the 2003 reader's parse of a list's stored field definitions
    public class CalculatedFieldTests
    {
        [Fact]
        public void CalculatedFieldKeepsItsFormulaAndFormat()
        {
            var list = new CvSPList("http://intranet/Orders", "Orders", "Orders", Guid.NewGuid(), "WSS_Content")
                { m_sFields = "<Field Type=\"Calculated\" Name=\"Due\" Format=\"DateOnly\" ResultType=\"DateTime\"><Formula>=[Created]+7</Formula></Field>" };
            // Single also fails if the XML yields more than one field.
            var field = Assert.IsType<CvSPFieldCalculated>(Assert.Single(list.GetListFields()));
            Assert.Equal("=[Created]+7", field.sFormula);
            Assert.Equal("DateOnly", field.sFormat);
        }
    }
}
