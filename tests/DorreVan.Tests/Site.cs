/*
 * Starts the site once through start.sh in a fresh temporary run folder, waits until Login.aspx
 * answers 200, and gives tests direct access to the site's SQLite file. Browser keeps cookies,
 * does not follow redirects, and builds ASP.NET postbacks from a page's hidden inputs. xUnit
 * creates one Site for all classes marked [Collection("site")] through SiteCollection and disposes
 * it after them. Those classes therefore share one running site and database, and their tests do
 * not run in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Xunit;

namespace DorreVan.Tests
{
    /// <summary>
    /// Starts the site with the README's start command (start.sh) in a fresh run folder, and
    /// drives it over HTTP as a browser would.
    /// </summary>
    public sealed class Site : IDisposable
    {
        public const int Port = 18080;
        private readonly Process process;
        public readonly string RunDir;

        public Site()
        {
            // From the test output folder (tests/DorreVan.Tests/bin/<config>/<framework>/), five
            // levels up reach the folder that holds start.sh.
            string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
            RunDir = Path.Combine(Path.GetTempPath(), "dorrevan-tests-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("bash", Path.Combine(root, "start.sh")) { UseShellExecute = false };
            // The run folder and both ports reach start.sh only through these environment
            // variables.
            start.Environment["RUN_DIR"] = RunDir;
            start.Environment["PORT"] = Port.ToString();
            start.Environment["FASTCGI_PORT"] = "19000";
            process = Process.Start(start);

            // Polls every second for up to four minutes. A refused connection surfaces from
            // .Result as an AggregateException and is retried, and any status other than 200 also
            // loops.
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            var deadline = DateTime.UtcNow.AddMinutes(4);
            while (true)
            {
                try
                {
                    if (client.GetAsync(Url("Login.aspx")).Result.StatusCode == HttpStatusCode.OK) return;
                }
                catch (AggregateException)
                {
                }
                // If start.sh exits early or the deadline passes, the error names RunDir so its
                // contents can be inspected.
                if (process.HasExited || DateTime.UtcNow > deadline)
                    throw new InvalidOperationException("the site did not start; see " + RunDir);
                Thread.Sleep(1000);
            }
        }

        public static string Url(string page) => "http://127.0.0.1:" + Port + "/" + page;

        public SqliteConnection OpenDatabase()
        {
            // This is the same file the site writes, so rows changed here are what the site reads.
            var connection = new SqliteConnection("Data Source=" + Path.Combine(RunDir, "DorreVan.sqlite"));
            connection.Open();
            return connection;
        }

        public void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using var connection = OpenDatabase();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
            command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, including what start.sh launched, and
            // waiting for the exit frees the folder's files before it is deleted.
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(RunDir, true);
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>A browser session: cookies kept, redirects not followed.</summary>
    public sealed class Browser : IDisposable
    {
        /// <summary>
        /// Redirects stay unfollowed so tests can assert on a 302 and its Location, and the cookie
        /// container carries the session cookie between requests.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });

        public HttpResponseMessage Get(string page) => client.GetAsync(Site.Url(page)).Result;

        public string GetPage(string page)
        {
            var response = Get(page);
            // Any status other than 200 fails the test here, so callers get only successful page
            // text.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts the page's form back with its hidden fields and the given fields; an
        /// async post is sent as the UpdatePanel's script sends it.</summary>
        public HttpResponseMessage Post(string page, string html, Dictionary<string, string> fields, bool async = false)
        {
            var form = new Dictionary<string, string>();
            // The pattern matches only hidden inputs written with type, name, id and value in that
            // order. Values are HTML-decoded because the page encodes them inside the attribute.
            foreach (Match hidden in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            // Given fields are applied last, so they override a hidden field of the same name.
            foreach (var field in fields) form[field.Key] = field.Value;
            if (async) form["__ASYNCPOST"] = "true";
            var request = new HttpRequestMessage(HttpMethod.Post, Site.Url(page)) { Content = new FormUrlEncodedContent(form) };
            // This header, together with __ASYNCPOST, makes the server answer with a
            // partial-rendering delta instead of a whole page.
            if (async) request.Headers.Add("X-MicrosoftAjax", "Delta=true");
            return client.SendAsync(request).Result;
        }

        public void Dispose() => client.Dispose();
    }
}
