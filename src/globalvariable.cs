/*
 * Process-wide fields that Window1's constructor reads to know which song to fetch.
 */
namespace KuGouDownload
{
    //主窗体传给下载窗体的值
    public static class globalvariable
    {
        public static string selectHash;
        public static string selectSongName;
    }
}
