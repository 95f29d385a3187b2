/*
 * Checks a remote server in the background for a newer desktop version and, at most once a day per
 * version, asks the user whether to download it. GetVersionAndIsUpdate runs the check on a worker
 * task and asks IsShowUpdateByRegistry whether to prompt. It then hands the prompt to the UI
 * dispatcher. Both methods share two registry values under one versions key: the last version name
 * prompted for and the time that prompt was shown.
 */
using System;
using System.Threading.Tasks;
using Tools;
using System.Diagnostics;
using TELRELOR.View.UserControls;

namespace TELRELOR.BLL
{
    public class AppDispose
    {
        /// <summary>
        /// 获取版本信息和版本更新
        /// </summary>
        public static void GetVersionAndIsUpdate()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // A non-empty result is taken as the name of a newer version; an empty or null
                    // result means there is nothing to offer, and the task ends.
                    string newVersionName = Update.CheckUpdate("http://203.0.113.10:8089/www/files/app_pc/", "10");
                    if (!string.IsNullOrEmpty(newVersionName))
                    {
                        if (!IsShowUpdateByRegistry(newVersionName))
                            return;
                        string msg = string.Format("有新版本：{0},是否下载并安装？", newVersionName);
                        // The time and version are written before the dialog opens, so declining
                        // still hides the prompt for this version until a full day has passed.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            //记录更新时间
                            RegistryHelper.SetRegistryKeyValue(@"SOFTWARE\Solranor\versions\1", "canceltime", DateTime.Now.ToString());
                            //记录版本名称

                            RegistryHelper.SetRegistryKeyValue(@"SOFTWARE\Solranor\versions\1", "versionname", newVersionName);

                            if (WindowMessage.ShowDialog(msg, "提示") == ButtonType.Yes)
                            {
                                // Opens the download for that version name through the shell, then
                                // ends the whole process at once with exit code 0.
                                Process.Start(new ProcessStartInfo("http://203.0.113.10:8089/www/files/app_pc/" + newVersionName));
                                Environment.Exit(0);
                            }

                        }));
                    }
                }
                catch (Exception ex)
                {
                    Log4Net.Error("Http请求检查版本更新写入注册表失败", ex);
                }
            });
        }
        /// <summary>
        /// 注册表读取是否弹框更新
        /// </summary>
        /// <returns></returns>
        public static bool IsShowUpdateByRegistry(string VersionName)
        {
            bool isShow = true;
            try
            {
                string _time = RegistryHelper.GetRegistryKeyValue(@"SOFTWARE\Solranor\versions\1", "canceltime");
                // A stored version other than this one shows the prompt at once, whatever the
                // stored time is.
                if (RegistryHelper.GetRegistryKeyValue(@"SOFTWARE\Solranor\versions\1", "versionname") != VersionName)
                {
                    return true;
                }
                else
                {
                    // An empty stored time leaves isShow at its default of true.
                    if (!string.IsNullOrEmpty(_time))
                    {
                        DateTime time = Convert.ToDateTime(_time);
                        DateTime nowtime = DateTime.Now;
                        // Days counts whole elapsed days. If the time was stored at 10:00
                        // yesterday and it is now 09:00, 23 hours have passed, Days is 0 and the
                        // prompt stays hidden; from 10:00 it is 1 and the prompt shows again. A
                        // stored time later than now also shows it.
                        int year = (nowtime - time).Days;
                        if (Convert.ToInt32(year) >= 1 || DateTime.Compare(time, nowtime) > 0)
                        {
                            isShow = true;
                        }
                        else
                        {
                            isShow = false;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // A failed registry read or a timestamp that Convert.ToDateTime cannot parse falls
                // back to showing the prompt.
                isShow = true;
                Log4Net.Error("注册表获取版本更新时间失败", ex);
            }
            return isShow;
        }

    }
}
