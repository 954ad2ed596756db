/*
 * Posts a SQL string as JSON to a remote query service and turns the reply into a DataTable. An
 * HTTP status other than success becomes an HttpRequestException. An error text returned by the
 * service becomes an AdoxcServiceException. Otherwise the ResultValue JSON string is deserialized
 * into the table. AdoxcRequest and AdoxcResponse are the JSON shapes sent and received.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Data;
using Newtonsoft.Json;

namespace Test.AdoxcWCF
{
    /// <summary>
    /// Sends a SQL string to the JaldeFen Adoxc service and returns the result as a DataTable; an
    /// HTTP failure and a service error are raised as different exception types.
    /// </summary>
    internal static class CMGlobal
    {
        /// <summary>
        /// One client is shared by every call, so its connections are reused instead of creating a
        /// client per query.
        /// </summary>
        internal readonly static HttpClient fHttpClient = new HttpClient();

        //取得CMoney資料（str_SQL：SQL語法）
        internal static async Task<DataTable> GetDataFromJaldeFen(string str_JaldeFenServer, string str_SQL)
        {
            string apiUrl = $"http://{str_JaldeFenServer}/JaldeFenAdox/AdoxcService.svc//QueryTable";
            DataTable returnTable = new DataTable();

            //Client傳Request到Server的DataContract物件
            AdoxcRequest adoxcRequest = new AdoxcRequest
            {
                FormatSQL = str_SQL
            };

            //呼叫RESTful服務
            string jsonAdoxcRequest = JsonConvert.SerializeObject(adoxcRequest);
            HttpContent content = new StringContent(jsonAdoxcRequest, Encoding.UTF8, "application/json");
            string jsonOutput = string.Empty;
            string errorMessage = string.Empty;
            // Transport failures such as an unreachable host throw from this await rather than
            // producing a status code.
            HttpResponseMessage response = await fHttpClient.PostAsync(apiUrl, content);
            if (response.IsSuccessStatusCode)
            {
                jsonOutput = await response.Content.ReadAsStringAsync();
            }
            else
            {
                // A non-success status is only recorded here; the throw happens below, once
                // deserialization has been skipped.
                errorMessage = $"Error! {response.StatusCode}";
            }
            string resultValue = string.Empty;

            //取出傳回的JSON
            if (string.IsNullOrEmpty(errorMessage))
            {
                AdoxcResponse adoxcResponse = JsonConvert.DeserializeObject<AdoxcResponse>(jsonOutput);
                // A non-empty Error wins over any returned data: the method throws even if
                // ResultValue is filled.
                errorMessage = adoxcResponse.Error;
                resultValue = adoxcResponse.ResultValue;
            }
            else
            {
                throw new HttpRequestException("呼叫服務失敗 - " + errorMessage);
            }

            //錯誤訊息
            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new AdoxcServiceException(errorMessage);
            }

            //回傳資料轉換成DataTable
            if (!string.IsNullOrEmpty(resultValue))
            {
                returnTable = JsonConvert.DeserializeObject<DataTable>(resultValue);
            }

            //回傳DataTable
            return returnTable;
        }

    }


    //C# AP傳到Server的DataContract物件
    public class AdoxcRequest
    {
        //API需要的FormatSQL
        public string FormatSQL { get; set; } = "";
        //API需要的TableNames
        public string[] TableNames { get; set; } = null;
    }

    //Server傳到C# AP的DataContract物件
    public class AdoxcResponse
    {
        //API傳回的Error
        private string error = "";
        /// <summary>
        /// Defaults to "", so a reply that omits Error counts as success.
        /// </summary>
        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        //API傳回的ResultValue
        private string resultValue = "";
        public string ResultValue
        {
            get { return resultValue; }
            set { resultValue = value; }
        }
    }

    //自訂例外
    public class AdoxcServiceException : Exception
    {
        //訊息
        private readonly string ThisMessage;

        //建構式
        public AdoxcServiceException(string message)
        {
            ThisMessage = message;
        }

        //返回自訂義Exception的Message
        public override string Message
        {
            get { return ThisMessage; }
        }
    }

}
