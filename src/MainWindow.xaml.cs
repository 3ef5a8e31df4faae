/*
 * Searches songs by keyword against a web search endpoint, turns the JSON reply into grid rows,
 * and hands the selected row to a separate download window. A search refills the lists field and
 * rebinds the grid to it. The download button reads the grid's selection, stores its hash and name
 * in globalvariable, and only then opens Window1. The other handlers drag the borderless window,
 * start storyboards on load, and swap hover images and button colours.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using HttpRequestKG;
using System.Web;
using System.Windows.Media.Animation;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

namespace KuGouDownload
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rows bound to the grid; the same instance is cleared and refilled on every search.
        /// </summary>
        private List<Product> lists = new List<Product>();
        //传送需要下载文件名和hash值
        private List<string> SongListTeam = new List<string>();

        public MainWindow()
        {
            InitializeComponent();
            // The third grid column starts collapsed.
            SongList.Columns[2].Visibility = Visibility.Collapsed;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //左键按下并且移动时窗体可随鼠标移动
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove may only run while the left button is down, which this check ensures.
                this.DragMove();
            }
        }

        //加载树叶及云的动画
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //树叶动画
            Storyboard sb = this.Resources["leafLeave"] as Storyboard;
            sb.Begin();
            //云动画
            Storyboard sbCloud = this.Resources["cloudMove"] as Storyboard;
            sbCloud.Begin();
        }

        //窗体关闭及最小化的动作
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            Image img = sender as Image;
            // The Tag tells the two images apart: "close" picks the close images, and any other
            // tag is treated as the minimize image.
            if (img.Tag.ToString() == "close")
            {
                img.Source = new BitmapImage(new Uri("images/close1.png", UriKind.Relative));
            }
            else
            {
                img.Source = new BitmapImage(new Uri("images/mini1.png", UriKind.Relative));
            }
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            Image img = sender as Image;
            if (img.Tag.ToString() == "close")
            {
                img.Source = new BitmapImage(new Uri("images/close0.png", UriKind.Relative));
            }

            else
            {
                img.Source = new BitmapImage(new Uri("images/mini0.png", UriKind.Relative));
            }
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img.Tag.ToString() == "close")
            {
                this.Close();
            }
            else
            {
                this.WindowState = WindowState.Minimized;
            }
        }

        //下载选中的文件
        private void BtnDownLoad_Click(object sender, RoutedEventArgs e)
        {
            Product song = SongList.SelectedItem as Product;
            // With nothing selected the click does nothing.
            if (song == null)
            {
                return;
            }

            //获取传值的hash值：
            // Hash and name reach the download window through globalvariable, so they are set
            // before it is created.
            globalvariable.selectHash = song.hash;

            //获取选中的文件名称
            globalvariable.selectSongName = song.filename;
            try
            {
                Window1 window1 = new Window1();
                window1.Show();
            }
            catch (Exception ex)
            {
                // Shows the full exception text if creating or showing the download window fails.
                MessageBox.Show(ex.ToString());
            }
        }


        //查询歌曲     
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HttpRequestKG.HttpContext http = new HttpRequestKG.HttpContext();
                // The keyword is URL-encoded so spaces and non-ASCII text survive in the query;
                // only the first page, of up to 80 results, is asked for.
                string url = "http://songsearch.kugou.com/song_search_v2?keyword=" + HttpUtility.UrlEncode(Txtsearch.Text) + "&page=1&pagesize=80&filter=0&bitrate=0&isfuzzy=0&tag=em&inputtype=2&platform=PcFilter&userid=0&clientver=8063&iscorrection=3";

                string reply = http.SendGet(url, "responseText", "", false, null);
                // The reply wraps matched keywords in em tags; the closing tag appears
                // JSON-escaped as <\/em>, so both forms are stripped to leave plain filenames.
                reply = reply.Replace("<em>", "").Replace("<\\/em>", "");

                var json = new JavaScriptSerializer();
                // JavaScriptSerializer maps by property name and ignores the JsonProperty
                // attributes, so the class property names must match the JSON keys.
                datalist result = json.Deserialize<datalist>(reply);

                lists.Clear();
                for (int i = 0; i < result.data.lists.Count; i++)
                {
                    Product row = new Product();
                    row.hash = result.data.lists[i].FileHash.ToString();
                    // Duration arrives as seconds in text, e.g. "245" becomes "04:05".
                    row.duration = getTimeS(Convert.ToInt32(result.data.lists[i].Duration.ToString()));
                    row.filename = result.data.lists[i].filename.ToString();
                    lists.Add(row);
                }
                // The columns are declared in the XAML, not generated from Product.
                SongList.AutoGenerateColumns = false;
                // Setting null first makes the grid rebuild, since the same List instance is
                // assigned again and raises no change events.
                SongList.ItemsSource = null;
                SongList.ItemsSource = lists;
            }
            catch
            {
                // Any failure, from the request or from parsing, ends here with the same timeout
                // message.
                MessageBox.Show("连接网络超时,请重试");
            }
        }


        //对时间进行转化，获取到的默认时间为单位秒，需要转换为时分秒
        public string getTimeS(int s)
        {
            // Formats as hh:mm:ss and drops a leading "00:" hour part, e.g. 3725 gives "01:02:05"
            // while 245 gives "00:04:05" and then "04:05".
            TimeSpan ts = new TimeSpan(0, 0, s);
            string text = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            if (text.Substring(0, 3) == "00:")
            {
                text = text.Substring(3);
            }
            return text;
        }

        private void BtnSearch_MouseEnter(object sender, MouseEventArgs e)
        {
            // The button background darkens on hover and returns to the normal control colour on
            // leave.
            BtnSearch.Background = SystemColors.ControlDarkBrush;
        }

        private void BtnSearch_MouseLeave(object sender, MouseEventArgs e)
        {
            BtnSearch.Background = SystemColors.ControlBrush;
        }

        private void BtnDownLoad_MouseEnter(object sender, MouseEventArgs e)
        {
            BtnDownLoad.Background = SystemColors.ControlDarkBrush;
        }

        private void BtnDownLoad_MouseLeave(object sender, MouseEventArgs e)
        {
            BtnDownLoad.Background = SystemColors.ControlBrush;
        }
    }
}
