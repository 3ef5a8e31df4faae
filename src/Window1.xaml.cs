/*
 * Resolves the selected song's hash to a file address, then downloads that file into the user's
 * Music folder while a progress bar follows the transfer. The constructor does the whole lookup
 * from globalvariable, so both fields must be set before the window is created. The lookup runs
 * synchronously, and only the transfer is asynchronous, reporting through the two WebClient
 * handlers.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using Newtonsoft.Json;

namespace KuGouDownload
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
            TxtSongName.Text = globalvariable.selectSongName;
            try
            {
                //按hash值获取歌曲文件的地址
                HttpRequestKG.HttpContext http = new HttpRequestKG.HttpContext();
                string url = "http://m.kugou.com/app/i/getSongInfo.php?cmd=playInfo&hash=" + globalvariable.selectHash;
                string reply = http.SendGet(url, "responseText", "", false, null);
                playinfo info = JsonConvert.DeserializeObject<playinfo>(reply);
                // An empty or missing url means the hash gave no playable file, so no download
                // starts.
                if (string.IsNullOrEmpty(info.url))
                {
                    MessageBox.Show("下载失败,请重试");
                    return;
                }

                //下载到用户的音乐文件夹
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), globalvariable.selectSongName + ".mp3");
                WebClient client = new WebClient();
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                client.DownloadFileAsync(new Uri(info.url), path);
            }
            catch
            {
                // Network errors, unreadable JSON and a malformed file address all end here with
                // the same message.
                MessageBox.Show("下载失败,请重试");
            }
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownLoadBar.Value = e.ProgressPercentage;
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                TxtState.Text = "下载完成";
            }
            else
            {
                MessageBox.Show("下载失败,请重试");
            }
        }
    }
}
