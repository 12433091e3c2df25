/*
 * Hosts the Web API in memory for each test. A new temporary folder becomes the AppDomain's
 * DataDirectory, the shipped schema and one user are loaded into a SQLite file there, and requests
 * go straight to an HttpServer with no network. Tests seed and read rows with Sql and Scalar, and
 * call endpoints with Get, Post and Put. Those calls fail the test on any non-success status
 * before parsing the JSON. DataDirectory is set per AppDomain, so test parallelization is disabled
 * to keep two instances from pointing at whichever folder was set last.
 */
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorrabex.QMagic.WebApi.Tests
{
    /// <summary>
    /// The program as WebApiConfig.Register joins it, in memory, over a fresh SQLite file made
    /// from the shipped schema, with one user "clerk"/"secret" for Basic credentials.
    /// </summary>
    public sealed class TestApi : IDisposable
    {
        /// <summary>
        /// Found once per run by walking up from the test output folder.
        /// </summary>
        public static readonly string Root = FindRoot();
        private readonly string directory = Path.Combine(Path.GetTempPath(), "qmagic-" + Guid.NewGuid().ToString("N"));
        private readonly HttpServer server;
        public readonly HttpClient Client;

        public TestApi()
        {
            Directory.CreateDirectory(directory);
            // Points DataDirectory at this test's folder, so the API opens the same QMagic.db that
            // Sql and Scalar use. It has to be set before the API touches the database.
            AppDomain.CurrentDomain.SetData("DataDirectory", directory);
            // The schema script runs on the first open of QMagic.db, which gives every test the
            // same empty tables.
            Sql(File.ReadAllText(Path.Combine(Root, "src", "App_Data", "QMagic.sql")));
            // The only user; Client and the credential tests depend on clerk/secret.
            Sql("INSERT INTO qmUser (UserID, Username, Password, FullName) VALUES (1, 'clerk', 'secret', 'Desk Clerk')");
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // Full error details put the server's exception into the response body, which Call
            // prints when a request fails.
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
            server = new HttpServer(config);
            Client = WithCredentials("clerk", "secret");
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs to the first ancestor that holds the schema. If no ancestor has it, dir
            // becomes null and the next check throws.
            while (!File.Exists(Path.Combine(dir.FullName, "src", "App_Data", "QMagic.sql")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        public HttpClient WithCredentials(string user, string password)
        {
            // disposeHandler is false, so disposing a client made here leaves the shared server
            // running for other clients of the same test.
            var client = new HttpClient(server, false) { BaseAddress = new Uri("http://localhost/api/") };
            // A null user sends no Authorization header at all; the tests use this for anonymous
            // calls.
            if (user != null)
            {
                // Basic credentials are the Base64 of "user:password" in UTF-8.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
            }
            return client;
        }

        /// <summary>Runs SQL on the test database; @p0, @p1, ... take the arguments.</summary>
        public void Sql(string sql, params object[] args)
        {
            Scalar(sql, args);
        }

        /// <summary>The first column of the first row, as text.</summary>
        public string Scalar(string sql, params object[] args)
        {
            // Each call opens and closes its own connection, so rows written here are committed
            // before the next API request reads them.
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(directory, "QMagic.db")))
            using (var command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < args.Length; i++)
                {
                    // Arguments bind by position as @p0, @p1 and so on, so one SQL text can use
                    // the same name several times.
                    command.Parameters.AddWithValue("@p" + i, args[i]);
                }
                // Invariant culture keeps numbers and dates in one textual form on every machine.
                // A null or DBNull result becomes an empty string.
                return Convert.ToString(command.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public HttpResponseMessage Send(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            // Blocks on the task, which is fine here because the in-memory server answers without
            // network I/O.
            return Client.SendAsync(request).Result;
        }

        public T Call<T>(HttpMethod method, string url, object body = null)
        {
            var response = Send(method, url, body);
            string text = response.Content.ReadAsStringAsync().Result;
            // A failing status stops the test here, with the code and body in the message, instead
            // of a confusing JSON error later.
            Assert.True(response.IsSuccessStatusCode, url + " answered " + (int)response.StatusCode + ": " + text);
            return JsonConvert.DeserializeObject<T>(text);
        }

        public T Get<T>(string url) => Call<T>(HttpMethod.Get, url);
        public T Post<T>(string url) => Call<T>(HttpMethod.Post, url);
        public T Put<T>(string url) => Call<T>(HttpMethod.Put, url);

        public void Dispose()
        {
            Client.Dispose();
            server.Dispose();
            // Deleting can throw IOException while a file is still held open; that is ignored so
            // cleanup never fails a test.
            try { Directory.Delete(directory, true); } catch (IOException) { }
        }
    }
}
