/*
 * Posts a SQL query and a table list as JSON to a URL built from a data source, then returns the
 * reply's result string or throws the reply's error text. The request is written with
 * DataContractJsonSerializer and the reply is read with Newtonsoft.Json.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using System.Data;
using Newtonsoft.Json;

namespace Test.AdoxcWCF
{
    internal class QueryByWebClient
    {
        private WebClient f_WebClient;

        internal string QueryTable(string dataSource, string sql, string tables, string urlFormat)
        {
            f_WebClient = new WebClient();
            f_WebClient.Headers["Content-type"] = "application/json";
            f_WebClient.Encoding = Encoding.UTF8;
            // Table names split on commas or semicolons with empty entries dropped, so "a,;b"
            // becomes ["a", "b"].
            AdoxcRequest adoxcRequest = new AdoxcRequest() { FormatSQL = sql, TableNames = tables.Split(new string[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries) };
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(AdoxcRequest));
            MemoryStream msObj = new MemoryStream();
            serializer.WriteObject(msObj, adoxcRequest);
            string jsonData = Encoding.UTF8.GetString(msObj.ToArray(), 0, (int)msObj.Length);
            // The data source fills the {0} placeholder in urlFormat.
            string url = string.Format(urlFormat, dataSource);
            var response = f_WebClient.UploadString(url, "POST", jsonData);

            AdoxcResponse data = JsonConvert.DeserializeObject<AdoxcResponse>(response);
            string table = data.ResultValue;


            // An empty or null Error means success.
            if (!string.IsNullOrEmpty(data.Error))
            {
                // The result string is returned only when the reply carries no error.
                throw new Exception(data.Error);
            }

            return table;
        }
    }
}
