/*
 * Gives the tests their shared plumbing. An HttpClient with its own cookie container logs in, gets
 * or posts pages and PDFs, and asserts success on each response. Static helpers run SQL against
 * the site's MySQL database with positional @p parameters. Fixtures seed rows with Sql, create
 * logins with User and then get a logged-in client from As. All tests share one database, so
 * parallel runs are switched off for the assembly.
 */
global using Xunit;
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IUMS.Tests
{
    // A browser-like client of the running site (./run.sh start) and direct access to its database for fixture rows.
    public class Site
    {
        public const string Base = "http://127.0.0.1:8080";
        /// <summary>
        /// AllowUserVariables keeps MySqlConnector from rejecting @ names that are not command
        /// parameters.
        /// </summary>
        public const string Db = "Server=127.0.0.1;Port=3316;Database=iums;User ID=iums;Password=iums;AllowUserVariables=true";
        public readonly HttpClient Http;

        public Site()
        {
            // The cookie container carries the login session and antiforgery cookies between
            // requests. Redirects are followed, so a login post returns the page it lands on.
            Http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(Base), Timeout = TimeSpan.FromMinutes(5) };
        }

        public static Site As(string username, string password = "pass123")
        {
            var site = new Site();
            var page = site.Login(username, password);
            // The page reached after login must offer Log out, otherwise the login failed.
            Assert.Contains("Log out", page);
            return site;
        }

        public string Login(string username, string password)
        {
            // The antiforgery token is read from the same login page that receives the post.
            return Post("/Account/Login", "/Account/Login", new() { ["USERNAME"] = username, ["PASSWORD"] = password });
        }

        public string Get(string url)
        {
            // .Result blocks until the response arrives; the body is read before the status check
            // so that a failure message can show it.
            var response = Http.GetAsync(url).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, url + ": " + (int)response.StatusCode + " " + body);
            return body;
        }

        public byte[] GetBytes(string url, string contentType)
        {
            var response = Http.GetAsync(url).Result;
            var body = response.Content.ReadAsByteArrayAsync().Result;
            Assert.True(response.IsSuccessStatusCode, url + ": " + (int)response.StatusCode + " " + System.Text.Encoding.UTF8.GetString(body));
            // The media type must match exactly; parameters such as charset are not part of it.
            Assert.Equal(contentType, response.Content.Headers.ContentType?.MediaType);
            return body;
        }

        // The address a viewer page shows in its frame.
        public string Frame(string url)
        {
            // Returns an empty string when the page has no iframe.
            return Regex.Match(Get(url), "iframe src=\"([^\"]+)\"").Groups[1].Value;
        }

        public static string PdfText(byte[] pdf, string options = "-layout")
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, pdf);
            // pdftotext must be on the PATH. The trailing - sends the text to standard output, and
            // -layout keeps the page's column layout, so a table row stays on one line.
            using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", options + " " + file + " -") { RedirectStandardOutput = true });
            // Standard output is read to the end before waiting, so a full pipe cannot stall the
            // process.
            var text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(file);
            return text;
        }

        public static string Token(string html)
        {
            // The attributes must appear in the order name, type, value; when nothing matches, the
            // token is an empty string.
            return Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        }

        // Posts a form the way the screen at formPage does, with its antiforgery token.
        public string Post(string formPage, string url, Dictionary<string, string> fields)
        {
            var form = fields.ToList();
            // A null formPage posts without a token.
            if (formPage != null) form.Add(new("__RequestVerificationToken", Token(Get(formPage))));
            return Send(url, new FormUrlEncodedContent(form));
        }

        public string Send(string url, HttpContent content)
        {
            var response = Http.PostAsync(url, content).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, url + ": " + (int)response.StatusCode + " " + body);
            return body;
        }

        public static void Sql(string sql, params object[] args)
        {
            using var connection = new MySqlConnection(Db);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            // Arguments bind by position to @p0, @p1 and so on, and a placeholder may be used more
            // than once, as User does with @p0.
            for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("@p" + i, args[i]);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query gives no rows.
        /// </summary>
        public static object Scalar(string sql, params object[] args)
        {
            using var connection = new MySqlConnection(Db);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("@p" + i, args[i]);
            return command.ExecuteScalar();
        }

        // A login of the test's own; password pass123.
        public static void User(string username, int role, int faculty = 0, int dept = 0, int dept_head = 0, string email = null)
        {
            // Deleting first lets a fixture run again without duplicate usernames. The password is
            // stored as its SHA2-256 hash, and PROGRAM_ID is always 0.
            Sql("DELETE FROM USERS WHERE USERNAME=@p0", username);
            Sql("INSERT INTO USERS (USERNAME, FULL_NAME, EMAIL, PASSWORD, ROLE_ID, FACULTY_ID, DEPARTMENT_ID, PROGRAM_ID, DEPT_HEAD) VALUES (@p0, @p0, @p1, SHA2('pass123', 256), @p2, @p3, @p4, 0, @p5)",
                username, email ?? username + "@test.local", role, faculty, dept, dept_head);
        }

        public static string Unique(string prefix)
        {
            // The suffix is the tick count modulo 100000000, so at most eight digits; two calls
            // within the same tick give the same value.
            return prefix + DateTime.Now.Ticks % 100000000;
        }
    }
}
