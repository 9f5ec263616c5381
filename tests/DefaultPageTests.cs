using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// Requests example/Default.aspx, and tests/Overlap.aspx copied beside it, as served by example/run (tests/run starts it).
public class DefaultPageTests
{
    const string PageUrl = "http://127.0.0.1:8080/Default.aspx";

    /// <summary>
    /// The query is appended as-is, so it must be empty or start with "?".
    /// </summary>
    static string Get(string query, out WebHeaderCollection headers, string pageUrl = PageUrl)
    {
        using (var client = new WebClient())
        {
            string body = client.DownloadString(pageUrl + query);
            headers = client.ResponseHeaders;
            return body;
        }
    }

    [Fact]
    public void PageShowsItsUrlAndPhysicalPath()
    {
        string body = Get("", out _);
        Assert.Contains("URL: " + PageUrl + "<", body);
        // Four levels up from the test output folder to the repository root; GetFullPath resolves
        // the ".." parts to match the absolute path the page prints.
        string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example/Default.aspx");
        Assert.Contains("Path: " + Path.GetFullPath(page) + "<", body);
    }

    [Fact]
    public void RenderedHtmlIsTheWholeBody()
    {
        string body = Get("?pdf=inline", out var headers).Trim();
        Assert.Equal("application/pdf", headers["Content-Type"]);
        Assert.StartsWith("<!DOCTYPE html>", body);
        Assert.Contains("URL: " + PageUrl + "?pdf=inline<", body);
        // IndexOf finds the first "</html>", so this holds only if it is also the last text in the
        // trimmed body.
        Assert.Equal(body.Length - "</html>".Length, body.IndexOf("</html>"));
    }

    [Theory]
    [InlineData("inline", "inline; filename=Default.pdf")]
    [InlineData("1", "attachment; filename=Default.pdf")]
    public void PdfHeaders(string pdf, string disposition)
    {
        Get("?pdf=" + pdf, out var headers);
        Assert.Equal("application/pdf", headers["Content-Type"]);
        Assert.Equal(disposition, headers["Content-Disposition"]);
        Assert.Equal("nosniff", headers["X-Content-Type-Options"]);
    }

    [Fact]
    public void OverlappingRequestsKeepTheirOwnCallbacks()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory, page = Path.Combine(dir, "../../../../example/Overlap.aspx");
        // Three levels up reaches tests/, and the copy overwrites any earlier leftover file.
        File.Copy(Path.Combine(dir, "../../../Overlap.aspx"), page, true);
        Func<string, int, string> disposition = (name, wait) =>
        {
            Get($"?name={name}&wait={wait}", out var headers, "http://127.0.0.1:8080/Overlap.aspx");
            return headers["Content-Disposition"];
        };
        try
        {
            // Runs one untimed request so the later timed pair does not include first-request
            // startup.
            disposition("warm", 0);
            Task<string> first = Task.Run(() => disposition("first", 2000));
            // The 500 ms pause puts "first" inside its 2000 ms wait, so "second" finishes while
            // "first" is still open; each must still get its own file name back.
            Thread.Sleep(500);
            Assert.Equal("inline; filename=second.pdf", disposition("second", 0));
            Assert.Equal("inline; filename=first.pdf", first.Result);
        }
        finally
        {
            File.Delete(page);
        }
    }
}
