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
}
