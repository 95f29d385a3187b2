using Microsoft.Win32;

namespace Tools
{
    /// <summary>HKEY_CURRENT_USER 下的字符串值</summary>
    public static class RegistryHelper
    {
        /// <summary>读值，键或值不存在时为 null</summary>
        public static string GetRegistryKeyValue(string subKey, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey))
                return key?.GetValue(name)?.ToString();
        }

        public static void SetRegistryKeyValue(string subKey, string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
                key.SetValue(name, value);
        }
    }

    /// <summary>客户端记在注册表里的状态（与启动器读语言的键相同）</summary>
    public static class RegistryOperate
    {
        private const string DataPath = @"SOFTWARE\Cloudzst\data\";

        /// <summary>安装后第一次运行（安装程序写 "1"）</summary>
        public static bool JustInstalled
        {
            get => RegistryHelper.GetRegistryKeyValue(DataPath, "justinstalled") == "1";
            set => RegistryHelper.SetRegistryKeyValue(DataPath, "justinstalled", value ? "1" : "0");
        }

        /// <summary>记下的语言序号 0..2，没有有效值时为 -1</summary>
        public static int LanguageIndex =>
            int.TryParse(RegistryHelper.GetRegistryKeyValue(DataPath, "language"), out int index) && index >= 0 && index <= 2 ? index : -1;
    }
}
