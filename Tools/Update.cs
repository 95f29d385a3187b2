using System;
using System.IO;
using System.Net;

namespace Tools
{
    public static class Update
    {
        /// <summary>
        /// 查更新：baseUrl 下的 version.txt 第一行是最新的内部版本号，第二行是安装文件名。
        /// 有比 version 新的版本时返回文件名，否则（或连不上更新站点）返回 null
        /// </summary>
        public static string CheckUpdate(string baseUrl, string version)
        {
            try
            {
                WebRequest request = WebRequest.Create(baseUrl + "version.txt");
                request.Timeout = 5000;
                string[] lines;
                using (WebResponse response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    lines = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                return lines.Length > 1 && CompareVersion(lines[0].Trim(), version) > 0 ? lines[1].Trim() : null;
            }
            catch (Exception ex) when (ex is WebException || ex is UriFormatException || ex is IOException)
            {
                Log4Net.Warn("检查更新失败:" + baseUrl, ex);
                return null;
            }
        }

        private static int CompareVersion(string a, string b)
        {
            if (long.TryParse(a, out long x) && long.TryParse(b, out long y)) return x.CompareTo(y);
            if (Version.TryParse(a, out Version v) && Version.TryParse(b, out Version w)) return v.CompareTo(w);
            return string.CompareOrdinal(a, b);
        }
    }
}
