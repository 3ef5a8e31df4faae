using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web;
using System.Web.Script.Serialization;
using KuGouDownload;
using Newtonsoft.Json;
using Stubs;
using Xunit;

// The program's own requests, sent through the .NET proxy setting to the stand-in on loopback.
public class ServiceTests : IDisposable
{
    private readonly IWebProxy before = WebRequest.DefaultWebProxy;
    private readonly MusicService service;

    public ServiceTests()
    {
        int port = FreePort();
        service = new MusicService(port);
        service.Start();
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        WebRequest.DefaultWebProxy = before;
        service.Stop();
    }

    private static int FreePort()
    {
        // Binding to port 0 lets the system pick an unused port, which is released at once for the
        // service to claim.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // As BtnSearch_Click reads the reply.
    private static datalist Search(string keyword)
    {
        string url = "http://songsearch.kugou.com/song_search_v2?keyword=" + HttpUtility.UrlEncode(keyword) + "&page=1&pagesize=80&filter=0&bitrate=0&isfuzzy=0&tag=em&inputtype=2&platform=PcFilter&userid=0&clientver=8063&iscorrection=3";
        string reply = new HttpRequestKG.HttpContext().SendGet(url, "responseText", "", false, null);
        // The service wraps the matched part in em tags, and its JSON escapes the closing tag as
        // <\/em>, so both forms are removed to leave the plain song name.
        reply = reply.Replace("<em>", "").Replace("<\\/em>", "");
        return new JavaScriptSerializer().Deserialize<datalist>(reply);
    }

    [Fact]
    public void SearchFindsEverySongWithTheKeyword()
    {
        datalist result = Search("moon");

        // The service returns matches in catalogue order, which is why the first and second
        // results line up with Songs[0] and Songs[1].
        Assert.Equal(2, result.data.lists.Count);
        Assert.Equal("Blue Moon", result.data.lists[0].filename);
        Assert.Equal(service.Songs[0].Hash, result.data.lists[0].FileHash);
        Assert.Equal("245", result.data.lists[0].Duration);
        Assert.Equal("Moon River", result.data.lists[1].filename);
        Assert.Equal(service.Songs[1].Hash, result.data.lists[1].FileHash);
        Assert.Equal("163", result.data.lists[1].Duration);

        // A plus sign in the keyword reaches the service as itself, not as a space.
        Assert.Equal("1+1", Search("1+1").data.lists[0].filename);
    }

    [Fact]
    public void SendGetThrowsWhereNothingListens()
    {
        // With no proxy the request goes straight to the unused port and cannot connect.
        WebRequest.DefaultWebProxy = null;
        Assert.Throws<WebException>(() => new HttpRequestKG.HttpContext().SendGet("http://127.0.0.1:" + FreePort() + "/", "responseText", "", false, null));
    }

    // As Window1 finds and fetches the selected song's file.
    [Fact]
    public void DownloadFetchesTheSelectedSongsFile()
    {
        string hash = Search("yesterday").data.lists[0].FileHash;
        string reply = new HttpRequestKG.HttpContext().SendGet("http://m.kugou.com/app/i/getSongInfo.php?cmd=playInfo&hash=" + hash, "responseText", "", false, null);
        string path = Path.GetTempFileName();
        // The play info's url points at the listener's own /file/ path for the hash, so this
        // fetches the stored bytes.
        new WebClient().DownloadFile(JsonConvert.DeserializeObject<playinfo>(reply).url, path);

        Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "songs", "yesterday.mp3")), File.ReadAllBytes(path));
        File.Delete(path);
    }
}
