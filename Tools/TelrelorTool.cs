using System.Configuration;
using System.IO.Compression;

// The helpers under the names that 005's sample and 006 use; each forwards to the one in namespace Tools.
namespace TELRELOR.Tool
{
    public class WinAPI : Tools.WinAPI
    {
        public const int GCL_HICONSM = (int)WINLONG.GCL_HICONSM;
        public const int GCL_HICON = (int)WINLONG.GCL_HICON;
        public const int WM_GETICON = (int)WINMSG.WM_GETICON;
    }

    public class Internet : Tools.Internet { }

    public class ZipHelper : Tools.ZipHelper { }

    public class ZipClass
    {
        /// <param name="level">压缩级别 0（不压缩）到 9</param>
        public void ZipFileFromDirectory(string dir, string zipFile, int level)
        {
            Tools.ZipHelper.CreateZipFromUsingFile(dir, zipFile, level == 0 ? CompressionLevel.NoCompression : level < 5 ? CompressionLevel.Fastest : CompressionLevel.Optimal);
        }
    }

    public enum LogType { ERROR, Fatal, Exception }

    public class Log
    {
        public void SetLog(string message, LogType type) => SetLogs(message, type);

        public static void SetLogs(string message, LogType type)
        {
            if (type == LogType.Fatal) Tools.Log4Net.Fatal(message, null);
            else Tools.Log4Net.Error(message);
        }
    }
}

namespace TELRELOR.Tool.Base64
{
    public static class Base64
    {
        /// <param name="encode">true：字符串转 Base64；false：Base64 转回字符串</param>
        public static string Base64Converter(string str, bool encode) => encode ? Tools.Base64.StringToBase64(str) : Tools.Base64.Base64ToString(str);
    }
}

namespace TELRELOR.Tool.Initialization
{
    public static class Update
    {
        /// <summary>已是最新版本时为 true；更新站点取 App.config 的 VERSION_UPDATE_SITE</summary>
        public static bool CheckUpdate(string insideVersion)
        {
            string site = ConfigurationManager.AppSettings["VERSION_UPDATE_SITE"] ?? "http://203.0.113.10:8089/www/files/sht_pc/";
            return Tools.Update.CheckUpdate(site, insideVersion) == null;
        }
    }
}
