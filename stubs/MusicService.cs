// Stand-in for the online music service, which can't be reached from here: an HttpListener that
// answers the search, the play info and the song files by path, whatever the Host header says, so it
// also serves as the program's proxy. Its songs are listed in catalogue.txt beside it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace Stubs
{
    public class Song
    {
        public string Name;
        public int Seconds;
        public byte[] Data;
        public string Hash;
    }

    public class MusicService
    {
        public readonly List<Song> Songs = new List<Song>();
        private readonly HttpListener listener = new HttpListener();

        public MusicService(int port)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string line in File.ReadAllLines(Path.Combine(dir, "catalogue.txt")))
            {
                string[] parts = line.Split('|');
                Song song = new Song { Name = parts[0], Seconds = int.Parse(parts[1]), Data = File.ReadAllBytes(Path.Combine(dir, parts[2])) };
                // The hash is the MD5 of the song's file, in hex.
                song.Hash = BitConverter.ToString(MD5.Create().ComputeHash(song.Data)).Replace("-", "");
                Songs.Add(song);
            }
            listener.Prefixes.Add("http://*:" + port + "/");
        }

        public static void Main(string[] args)
        {
            new MusicService(int.Parse(args[0])).Start();
            Console.WriteLine("Listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                using (HttpListenerResponse response = context.Response)
                {
                    byte[] body = null;
                    try
                    {
                        body = Answer(context.Request);
                    }
                    catch (Exception)
                    {
                        // a malformed request gets 404
                    }
                    response.StatusCode = body == null ? 404 : 200;
                    if (body != null)
                    {
                        response.OutputStream.Write(body, 0, body.Length);
                    }
                }
            }
        }

        private byte[] Answer(HttpListenerRequest request)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
            string path = request.Url.AbsolutePath;
            if (path == "/song_search_v2")
            {
                return Json(new { status = 1, data = new { lists = Search(query["keyword"], int.Parse(query["page"]), int.Parse(query["pagesize"])) } });
            }
            if (path == "/app/i/getSongInfo.php" && query["cmd"] == "playInfo")
            {
                Song song = Songs.FirstOrDefault(s => s.Hash == query["hash"]);
                return song == null ? Json(new { status = 0, url = "" })
                    : Json(new { status = 1, url = "http://" + request.LocalEndPoint + "/file/" + song.Hash, fileName = song.Name });
            }
            Song file = Songs.FirstOrDefault(s => "/file/" + s.Hash == path);
            return file == null ? null : file.Data;
        }

        // Songs whose name holds the keyword, case ignored, with the matched part in em tags.
        private IEnumerable<object> Search(string keyword, int page, int pagesize)
        {
            return Songs.Where(s => !string.IsNullOrEmpty(keyword) && s.Name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                .Skip((page - 1) * pagesize).Take(pagesize)
                .Select(s =>
                {
                    int at = s.Name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
                    string name = s.Name.Substring(0, at) + "<em>" + s.Name.Substring(at, keyword.Length) + "</em>" + s.Name.Substring(at + keyword.Length);
                    return new { filename = name, FileHash = s.Hash, Duration = s.Seconds };
                });
        }

        // The service escapes the slash of a closing tag.
        private static byte[] Json(object reply)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply).Replace("</", "<\\/"));
        }
    }
}
