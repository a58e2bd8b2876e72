using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace RentaVan.Web.Controls.Tests
{
    /// <summary>
    /// Starts the example site with example/run on a free port for the whole test run, and stops it
    /// afterwards.
    /// </summary>
    public sealed class ExampleSite : IDisposable
    {
        readonly Process _run;
        public readonly Uri BaseUri;

        public ExampleSite()
        {
            string top = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(top, "example", "run")))
                top = Path.GetDirectoryName(top);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUri = new Uri($"http://127.0.0.1:{port}/");
            _run = Process.Start(new ProcessStartInfo("bash", $"example/run {port}") { WorkingDirectory = top });

            // The first request compiles the page, which takes a while under Mono.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
            var until = DateTime.Now.AddMinutes(3);
            while (true)
            {
                try
                {
                    if (http.GetAsync(new Uri(BaseUri, "Default.aspx")).Result.StatusCode == HttpStatusCode.OK)
                        return;
                }
                catch (AggregateException) { }
                if (_run.HasExited || DateTime.Now > until)
                    throw new InvalidOperationException("example/run did not serve Default.aspx");
                Thread.Sleep(500);
            }
        }

        public void Dispose()
        {
            // TERM lets the script stop nginx and the FastCGI server itself.
            Process.Start("kill", _run.Id.ToString()).WaitForExit();
            if (!_run.WaitForExit(20000))
                _run.Kill(true);
        }
    }

    [CollectionDefinition("Example site")]
    public class ExampleSiteCollection : ICollectionFixture<ExampleSite> { }

    /// <summary>
    /// One visitor of the example page over HTTP: keeps its session cookie and the last page, and
    /// posts back the page's hidden fields as the browser does.
    /// </summary>
    public sealed class Visitor : IDisposable
    {
        readonly HttpClient _http;
        public string Page;

        public Visitor(ExampleSite site)
        {
            _http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = site.BaseUri };
            Page = Get("Default.aspx").Content.ReadAsStringAsync().Result;
        }

        public HttpResponseMessage Get(string path) => _http.GetAsync(path).Result;

        /// <summary>Posts argument to the grid with the named checkboxes checked.</summary>
        public string PostBack(string argument, params string[] checkedBoxes)
        {
            var form = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            form["__EVENTTARGET"] = "Grid";
            form["__EVENTARGUMENT"] = argument;
            foreach (string box in checkedBoxes)
                form[box] = "on";
            var response = _http.PostAsync("Default.aspx", new FormUrlEncodedContent(form)).Result;
            Page = response.Content.ReadAsStringAsync().Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return Page;
        }

        public string Log => Regex.Match(Page, "<span id=\"Log\">(.*?)</span>").Groups[1].Value;

        /// <summary>The (record number, Id) of each data row shown.</summary>
        public string[] Rows => Regex.Matches(Page, "<td style=\"width:10px;\">(\\d+)</td><td>(\\d+)</td>")
            .Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value).ToArray();

        public void Dispose() => _http.Dispose();
    }
}
