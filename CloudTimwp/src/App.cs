/*
 * Handles one launch of the helper. It first applies a saved language choice from the registry. It
 * then either forwards a meeting link to a running Cloudzst process or starts that process, and
 * exits. checkParamFormat parses the first argument and rebuilds the shared static key as
 * Base64-encoded key, portal and pin values, setting isOk. A running window is brought up and sent
 * that string through WM_COPYDATA; otherwise the executable is started with it. An invalid link
 * shows the ErrorFormat window and leaves this process running.
 */
namespace CloudTimwp {
  using System;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Collections.Generic;
  using System.Windows;
  using System.Data;
  using System.Linq;
  using System.Diagnostics;
  using System.Runtime.InteropServices;
  using System.Threading;
  using Tools;
  
  /// <summary>
  /// App
  /// </summary>
  public partial class App : Application {
    /// <summary>
    /// Holds the link's query string, then the rebuilt parameter string forwarded to Cloudzst; both
    /// checkParamFormat overloads and Application_Startup share it.
    /// </summary>
    static string key = string.Empty;
    
    /// <summary>
    /// Every name here must appear in the link, and this order is the order parameters are appended
    /// to key.
    /// </summary>
    private static List<string> paramKeyList = new List<string> { "key", "portal", "pin" };
    
    private static string startPath = AppDomain.CurrentDomain.BaseDirectory+"Cloudzst.exe";
    
    private static string ProductName = "Cloudzst";
    
    public static string VIDYO_REG_DATA_PATH = @"SOFTWARE\" + ProductName + @"\data\";
    
    public static Mutex mutex;
    
    /// <summary>
    /// Stays false unless the parameter check completes, so a link that fails to parse counts as
    /// invalid.
    /// </summary>
    private bool isOk;
    
    private Dictionary<string, string> keyValues;
    
    public const string LANGUAGE_KEY = "language";
    
    /// <summary>
    /// LoadLanguage picks entries by position, so registry values 0, 1 and 2 select entries in the
    /// order of Values.
    /// </summary>
    public static Dictionary<string, string> LanguageResourceDictionary = new Dictionary<string, string> { 
        {
          "SimplifiedChinese",
          "Resources" + '\\' + "StringResource.SimplifiedChinese.xaml"
        }
        , 
        {
          "TraditionalChinese",
          "Resources" + '\\' + "StringResource.TraditionalChinese.xaml"
        }
        , 
        {
          "English",
          "Resources" + '\\' + "StringResource.English.xaml"
        }
    };
    
    [DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
    
    [DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(IntPtr hwnd, int wMsg, int wParam, ref MarshalConvert.COPYDATASTRUCT lParam);
    
    [DllImport("User32.dll", EntryPoint = "PostMessage")]
    public static extern int PostMessage(IntPtr wnd, int msg, IntPtr wP, ref MarshalConvert.COPYDATASTRUCT lP);
    
    /// 设置窗体状态
    [DllImport("user32.dll", EntryPoint = "ShowWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);
    
    [DllImport("kernel32.dll")]
    public static extern int WinExec(string exeName, int operType);
    
    [DllImport("shell32.dll")]
    public static extern int ShellExecute(IntPtr hwnd, StringBuilder lpszOp, StringBuilder lpszFile, StringBuilder lpszParams, StringBuilder lpszDir, int FsShowCmd);
    
    /// <summary>
    /// 获取指定窗口的句柄
    /// </summary>
    /// <param name="lpClassName">类名</param>
    /// <param name="lpWindowName">窗口名</param>
    /// <returns></returns>
    [DllImport("User32.dll", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    
    [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
    private static extern IntPtr FindWindowEx(IntPtr hwndParent, uint hwndChildAfter, string lpszClass, string lpszWindow);
    
    private void Application_Startup(object sender, StartupEventArgs e) {
      try {
        GetLanguageIndex();
        System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName(ProductName);
        //启动参数，arg[0]为入会链接
        if (e.Args.Length != 0) {
          checkParamFormat(e.Args[0]);
          if (!isOk) {
            //提示错误内容
            ErrorFormat.getErrorWindow().Show();
            return;
          }
          if (p.Length != 0) {
            // Hiding (0) and then showing normally (1) brings the existing window back into view
            // before the link is handed over.
            ShowWindow(p[0].MainWindowHandle, 0);
            ShowWindow(p[0].MainWindowHandle, 1);
            if (!string.IsNullOrWhiteSpace(key)) {
              this.SendString(p[0].MainWindowHandle, key);
            }
          }
          else {
            // No main program is running, so it is started with the rebuilt parameter string as
            // its command line.
            Process.Start(startPath, key);
          }
        }
        else {
          // Without arguments, Explorer opens the main executable as if the user had launched it.
          Process.Start("Explorer.exe", startPath);
        }
        // Every successful path ends the helper here; only the invalid-link path above returns and
        // keeps the error window open.
        Environment.Exit(0);
      }
      catch (Exception err) {
        Log4Net.Error("CloudTimwp执行异常:", err);
        Environment.Exit(0);
      }
      return;
    }
    
    /// <summary>
    /// 检查参数格式
    /// </summary>
    /// <param name="keyparam"></param>
    private void checkParamFormat(string keyparam) {
      try {
        // Only the query part is kept, for example "?key=a&portal=b&pin=c" from a full link; text
        // that is not an absolute URI throws and leaves isOk false.
        key = new Uri(keyparam).Query;
        keyValues = new Dictionary<string, string>();
        keyValues = UriHelper.GetUrlParam(key);
        isOk = checkParamFormat(keyValues);
      }
      catch (Exception err) {
        Log4Net.Error("CloudTimwp参数异常:", err);
      }
      return;
    }
    
    /// <summary>
    /// 检查参数格式
    /// </summary>
    /// <param name="keyValues"></param>
    private static bool checkParamFormat(Dictionary<string, string> keyValues) {
      // key is cleared first, so after a failure it holds only the parameters appended before the
      // missing one.
      key = string.Empty;
      try {
        foreach (string item in paramKeyList) {
          if (!keyValues.ContainsKey(item)) {
            ErrorFormat.getErrorWindow().Show();
            return false;
          }
          // Each value is Base64-encoded before UriHelper.AddParam appends it, so Cloudzst
          // receives encoded values rather than the raw link.
          key = UriHelper.AddParam(key, item, Base64.StringToBase64(keyValues[item]));
        }
      }
      catch (Exception err) {
        Log4Net.Error("链接入会参数异常:", err);
        return false;
      }
      return true;
    }

    public bool SendString(IntPtr mainhandle, string str)
{
    try
    {
        byte[] sarr = System.Text.Encoding.Default.GetBytes(str);
        int len = sarr.Length;
        MarshalConvert.COPYDATASTRUCT cds;
        // dwData 100 tags the message; 0x004A below is WM_COPYDATA, which carries the data across
        // to the receiving process.
        cds.dwData = (IntPtr)100;
        cds.cbData = len + 1;
        cds.lpData = str;
        System.Runtime.InteropServices.Marshal.AllocHGlobal(len);
        SendMessage(mainhandle, 0x004A, 0, ref cds);
        return true;
    }
    catch (Exception err)
    {
        Log4Net.Error("链接入会启动程序异常:", err);
        return false;
    }
}
    
    public static void LoadLanguage(int index) {
      string CurrentCulture = System.Globalization.CultureInfo.CurrentCulture.ToString();
      // 目标语言包 默认加载中文
      string targetCulture = LanguageResourceDictionary.Values.ToArray()[0];
      // An index past the end keeps the first entry; for example registry text "12" passes the
      // pattern check but gives index 12, so the first file is used.
      if (index < LanguageResourceDictionary.Count) {
        targetCulture = LanguageResourceDictionary.Values.ToArray()[index];
      }
      // 获取已加载的语言包
      List<ResourceDictionary> myResourceDictionarys = new List<ResourceDictionary>();
      foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries) {
        myResourceDictionarys.Add(item);
      }
      ResourceDictionary CurrentResourceDictionary = myResourceDictionarys.FirstOrDefault(d => d.Source.OriginalString.Equals(targetCulture));
      // If the chosen file is not among the loaded dictionaries, the first language is tried; if
      // that is also absent nothing changes.
      if (CurrentResourceDictionary == null) {
        targetCulture = LanguageResourceDictionary.Values.ToArray()[0];
        CurrentResourceDictionary = myResourceDictionarys.FirstOrDefault(d => d.Source.OriginalString.Equals(targetCulture));
      }
      // 将目标语言包移至末尾使其生效
      if (CurrentResourceDictionary != null) {
        // WPF resolves a key from the last merged dictionary defining it, so moving the target to
        // the end makes its strings win.
        Application.Current.Resources.MergedDictionaries.Remove(CurrentResourceDictionary);
        Application.Current.Resources.MergedDictionaries.Add(CurrentResourceDictionary);
      }
      return;
    }
    
    private void GetLanguageIndex() {
      string langKey = RegistryHelper.GetRegistryKeyValue(VIDYO_REG_DATA_PATH, LANGUAGE_KEY);
      // Only digits 0 to 2 pass, so other text or a missing value leaves the default resources in
      // place.
      if (!string.IsNullOrEmpty(langKey) && Regex.IsMatch(langKey, "^[0-2]*$")) {
        App.LoadLanguage(Convert.ToInt32(langKey));
      }
      return;
    }
  }
}
