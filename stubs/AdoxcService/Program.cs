// Stand-in for the JaldeFen Adoxc service, which can't be had here: answers the QueryTable
// operation by running the request's SQL on a SQLite database.
// Usage: AdoxcService <prefix, e.g. http://localhost:8089/JaldeFenAdox/AdoxcService.svc/> <database file>
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Test.AdoxcWCF;

namespace AdoxcService
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefixPath = new Uri(args[0]).AbsolutePath;
            string connectionString = new SqliteConnectionStringBuilder { DataSource = args[1] }.ToString();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                // Both ".svc/QueryTable" and ".svc//QueryTable" name the operation.
                string operation = context.Request.Url.AbsolutePath.Substring(prefixPath.Length).Trim('/');
                if (context.Request.HttpMethod != "POST" || operation != "QueryTable")
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                AdoxcResponse response = QueryTable(connectionString, JsonConvert.DeserializeObject<AdoxcRequest>(body));
                byte[] output = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(output, 0, output.Length);
                context.Response.Close();
            }
        }

        static AdoxcResponse QueryTable(string connectionString, AdoxcRequest request)
        {
            try
            {
                using (SqliteConnection connection = new SqliteConnection(connectionString))
                using (SqliteCommand command = new SqliteCommand(request.FormatSQL, connection))
                {
                    connection.Open();
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        object result;
                        if (request.TableNames == null || request.TableNames.Length == 0)
                        {
                            DataTable table = new DataTable();
                            table.Load(reader);
                            result = table;
                        }
                        else
                        {
                            DataSet dataSet = new DataSet();
                            dataSet.Load(reader, LoadOption.OverwriteChanges, request.TableNames);
                            result = dataSet;
                        }
                        // Success sends a null Error, which the clients take as no error.
                        return new AdoxcResponse { Error = null, ResultValue = JsonConvert.SerializeObject(result) };
                    }
                }
            }
            catch (Exception ex)
            {
                return new AdoxcResponse { Error = ex.Message, ResultValue = "" };
            }
        }
    }
}
