using System;
using System.Collections.Generic;

namespace Tools
{
    /// <summary>链接参数的读取与拼接</summary>
    public static class UriHelper
    {
        /// <summary>
        /// 取参数：接受整个链接、"?a=b&amp;c=d" 或 "a=b&amp;c=d"；每项按第一个 '=' 分开（Base64 的补位 '=' 留在值里），
        /// 空值保留，没有 '=' 的项跳过
        /// </summary>
        public static Dictionary<string, string> GetUrlParam(string url)
        {
            var keyValues = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(url)) return keyValues;
            foreach (string pair in url.Substring(url.IndexOf('?') + 1).Split('&'))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                    keyValues[Uri.UnescapeDataString(pair.Substring(0, i))] = Uri.UnescapeDataString(pair.Substring(i + 1));
            }
            return keyValues;
        }

        /// <summary>在 url 后加一个参数（转义后不含空格和引号，仍是一个命令行参数）</summary>
        public static string AddParam(string url, string key, string value)
        {
            return url + (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? "");
        }

        /// <summary>分出链接的地址部分（第一个 '?' 或 '&amp;' 之前）和参数</summary>
        public static void ParseUrl(string url, out string baseUrl, out Dictionary<string, string> keyValues)
        {
            int i = url.IndexOfAny(new[] { '?', '&' });
            baseUrl = i < 0 ? url : url.Substring(0, i);
            keyValues = GetUrlParam(url);
        }
    }
}
