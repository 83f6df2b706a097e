/*
 * Unit tests of the JSON helpers and the property report, run without the phone or the web
 * service, since this class does not extend PhoneTest.
 */
using System.Collections.Generic;
using System.Text.Json;
using dordanix.Tools;
using Xunit;

namespace dordanix.Tests
{
    /// <summary>The app's own text tools, which every service call and reply goes through.</summary>
    public class ToolsTests
    {
        [Fact]
        public void ParameterValuesStayInsideTheirJsonStrings()
        {
            // Quotes, a backslash and a newline each need escaping to stay inside the JSON string.
            string text = "Il \"termo\" in C:\\casa\nperde";
            using var json = JsonDocument.Parse(JsonHandler.jsonBuildParameters(new List<string[]> { new[] { "Descrizione", text } }));
            Assert.Equal(text, json.RootElement[0].GetProperty("Value").GetString());
        }

        [Fact]
        public void RepliesAreReadCellByCellAndKeyByKey()
        {
            // A comma inside a quoted cell does not split it; strings keep their quotes and
            // numbers stay bare.
            Assert.Equal(new[] { "1", "\"a, b\"", "\"c\"" }, JsonHandler.jsonRawListToListListString("[[1, \"a, b\", \"c\"]]")[0]);
            // A missing key along the "__"-separated path gives "" instead of throwing.
            Assert.Equal("", JsonHandler.extractByPath("{\"Results\":{\"Main\":[[3]]}}", "Results__Missing"));
        }

        [Fact]
        public void AnObjectWithNothingToReportGivesAnEmptyReport()
        {
            // An object without properties reports nothing at all.
            Assert.Equal("", new object().ReportAllProperties());
        }
    }
}
