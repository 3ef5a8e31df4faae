using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;


namespace KuGouDownload
{
    /// <summary>
    /// One search match; property names must equal the reply keys, because deserialization matches
    /// by name.
    /// </summary>
    public class SearchSongList
    {
        [JsonProperty("filename")]
        public string filename { get; set; }

        [JsonProperty("FileHash")]
        public string FileHash { get; set; }

        [JsonProperty("Duration")]
        public string Duration { get; set; }
    }
    /// <summary>
    /// Root of the search reply, read as data.lists.
    /// </summary>
    public class datalist
    {
        [JsonProperty("data")]
        public songinfo data { get; set; }
    }

    public class songinfo
    {
        [JsonProperty("lists")]
        public List<SearchSongList> lists { get; set; }
    }

    /// <summary>
    /// One row of the grid; the columns bind to these names.
    /// </summary>
    public class Product
    {
        public string hash { get; set; }

        public string duration { get; set; }

        public string filename { get; set; }
    }

    /// <summary>
    /// Reply of the play info request; url is the song file's address.
    /// </summary>
    public class playinfo
    {
        [JsonProperty("url")]
        public string url { get; set; }
    }
}
