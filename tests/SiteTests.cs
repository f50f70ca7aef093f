/*
 * Runs the site as a separate process for each test and checks over HTTP that servlet paths reach
 * the servlet manager, that the root redirects to Logon.aspx and that signing on turns init on.
 * The constructor picks a port, starts site/run on it and polls until it answers; Dispose stops
 * the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Each test starts the site as site/run serves it, on a free port on 127.0.0.1, and stops it.
public class SiteTests : IDisposable
{
    private readonly Process site;
    private readonly string url;

    public SiteTests()
    {
        // Port 0 lets the OS choose a free port; the listener is stopped so the site can bind that
        // port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        url = "http://127.0.0.1:" + port + "/";
        site = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../site/run"), port.ToString()) { UseShellExecute = false });
        // Polls up to 100 times, 300 ms apart (about 30 s), until any status but 502 comes back; a
        // refused connection gives null.
        for (int i = 0; i < 100; i++)
        {
            HttpWebResponse response = Get("started");
            if (response != null && response.StatusCode != HttpStatusCode.BadGateway)
                break;
            Thread.Sleep(300);
        }
    }

    public void Dispose()
    {
        // kill sends the default terminate signal; waiting keeps one test's site from overlapping
        // the next.
        Process.Start("kill", site.Id.ToString()).WaitForExit();
        site.WaitForExit();
    }

    private HttpWebResponse Get(string path)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + path);
        // Redirects are not followed, so the root test sees the 302 and its Location header.
        request.AllowAutoRedirect = false;
        try
        {
            return (HttpWebResponse)request.GetResponse();
        }
        catch (WebException e)
        {
            // Error statuses such as 401 arrive as a WebException carrying the response; without a
            // connection it is null.
            return (HttpWebResponse)e.Response;
        }
    }

    private string Body(string path)
    {
        return new StreamReader(Get(path).GetResponseStream()).ReadToEnd();
    }

    [Fact]
    public void ServletRequestsAreAnsweredByTheServletManager()
    {
        // Each test has a fresh process, so the static init flag is still false here.
        Assert.Equal("servlet /x.servlet init=False\n", Body("x.servlet"));
    }

    [Fact]
    public void TheRootIsRedirectedToLogon()
    {
        HttpWebResponse response = Get("");
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("/Logon.aspx", response.Headers["Location"]);
    }

    [Fact]
    public void LogonSignsTheUserOnOnce()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, Get("Logon.aspx").StatusCode);
        Assert.Equal("ann is signed on\n", Body("Logon.aspx?user=ann"));
        // Signing on above is what makes this request report init=True.
        Assert.Equal("servlet /x.servlet init=True\n", Body("x.servlet"));
    }
}
