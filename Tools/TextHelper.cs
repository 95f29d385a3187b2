namespace Tools
{
    public static class TextHelper
    {
        /// <summary>超过 length 个字符时截短，末尾用 "…"，总长不超过 length</summary>
        public static string GetLimitString(int length, string str) => GetLimitString(length, str, out _);

        /// <param name="isMore">是否截短了</param>
        public static string GetLimitString(int length, string str, out bool isMore)
        {
            isMore = str != null && str.Length > length;
            return isMore ? str.Substring(0, length - 1) + "…" : str;
        }
    }
}
