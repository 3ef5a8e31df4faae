/*
 * Sends one GET request with optional cookie, referer and keep-alive settings, and reads the whole
 * response body as UTF-8 text.
 */
using System.IO;
using System.Net;
using System.Text;

namespace HttpRequestKG
{
    /// <summary>
    /// HTTP helper; requests follow the .NET proxy setting.
    /// </summary>
    public class HttpContext
    {
        //GET请求，returnType为"responseText"时返回正文；失败（无连接、错误状态）时抛出异常
        public string SendGet(string url, string returnType, string cookie, bool keepAlive, string referer)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = keepAlive;
            // An empty or null cookie adds no Cookie header at all.
            if (!string.IsNullOrEmpty(cookie))
            {
                request.Headers[HttpRequestHeader.Cookie] = cookie;
            }
            request.Referer = referer;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                string text = reader.ReadToEnd();
                // The body is read whether or not it is wanted, and any other returnType gives
                // null.
                return returnType == "responseText" ? text : null;
            }
        }
    }
}
