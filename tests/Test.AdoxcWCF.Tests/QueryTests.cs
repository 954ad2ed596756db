/*
 * Tests both client routes end to end against the service at localhost:8089. The HttpClient route
 * must return a DataTable, and it must throw distinct exception types for service and HTTP
 * failures. The WebClient route must return JSON keyed by table name and must throw a plain
 * Exception carrying the service's message.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Test.AdoxcWCF.Tests
{
    // Runs against the stand-in service that test.sh starts on localhost:8089.
    public class QueryTests
    {
        private const string Server = "localhost:8089";
        private const string UrlFormat = "http://{0}/JaldeFenAdox/AdoxcService.svc/QueryTable";

        [Fact]
        public async Task GetDataFromJaldeFen_ReturnsRows()
        {
            DataTable table = await CMGlobal.GetDataFromJaldeFen(Server, "SELECT 1 AS Id, 'a' AS Name UNION ALL SELECT 2, 'b'");

            Assert.Equal(new[] { "Id", "Name" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            Assert.Equal(2, table.Rows.Count);
            // The Id values come back as Int64, so the expected value must be a long; an int 2
            // would not compare equal.
            Assert.Equal(2L, table.Rows[1]["Id"]);
            Assert.Equal("b", table.Rows[1]["Name"]);
        }

        [Fact]
        public async Task GetDataFromJaldeFen_TellsServiceErrorFromHttpError()
        {
            AdoxcServiceException serviceError = await Assert.ThrowsAsync<AdoxcServiceException>(() => CMGlobal.GetDataFromJaldeFen(Server, "SELEC 1"));
            Assert.Contains("syntax error", serviceError.Message);

            // Appending a path segment to the server makes the request miss the operation. The
            // failure must then appear as an HTTP error, not a service error.
            await Assert.ThrowsAsync<HttpRequestException>(() => CMGlobal.GetDataFromJaldeFen(Server + "/none", "SELECT 1"));
        }

        [Fact]
        public void QueryTable_NamesTables()
        {
            // The table list mixes both separators and has empty entries, yet the two result sets
            // must still be named A and B in order.
            string json = new QueryByWebClient().QueryTable(Server, "SELECT 1 AS X UNION ALL SELECT 2; SELECT 'b' AS Y", "A,;B;", UrlFormat);

            JObject tables = JObject.Parse(json);
            Assert.Equal(new[] { 1, 2 }, tables["A"].Select(row => (int)row["X"]));
            Assert.Equal("b", (string)tables["B"][0]["Y"]);
        }

        [Fact]
        public void QueryTable_RaisesServiceError()
        {
            // Assert.Throws requires the exact type, so this also pins the error to Exception
            // itself, not a subclass.
            Exception error = Assert.Throws<Exception>(() => new QueryByWebClient().QueryTable(Server, "SELEC 1", "A", UrlFormat));
            Assert.Contains("syntax error", error.Message);
        }
    }
}
