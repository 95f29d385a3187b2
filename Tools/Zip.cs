using System;
using System.IO;
using System.IO.Compression;

namespace Tools
{
    public class ZipHelper
    {
        /// <summary>
        /// 把目录 dir（含子目录）压缩成 zipFile，正在被写的文件（日志）也照样读出；
        /// 目录不存在时得到空压缩包
        /// </summary>
        public static void CreateZipFromUsingFile(string dir, string zipFile, CompressionLevel level = CompressionLevel.Optimal)
        {
            string target = Path.GetFullPath(zipFile);
            File.Delete(target);
            using (ZipArchive zip = ZipFile.Open(target, ZipArchiveMode.Create))
            {
                if (!Directory.Exists(dir)) return;
                string root = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    if (string.Equals(Path.GetFullPath(file), target, StringComparison.OrdinalIgnoreCase)) continue;
                    using (var input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (Stream output = zip.CreateEntry(file.Substring(root.Length).Replace('\\', '/'), level).Open())
                        input.CopyTo(output);
                }
            }
        }
    }

    public static class GenerateLog
    {
        /// <summary>把日志目录打成 "诊断报告时间.zip" 放到桌面</summary>
        public static bool GenerateDiagnosticsReport(string logDir)
        {
            try
            {
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                ZipHelper.CreateZipFromUsingFile(logDir, Path.Combine(desktop, "诊断报告" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip"));
                return true;
            }
            catch (Exception ex)
            {
                Log4Net.Error("生成诊断报告失败", ex);
                return false;
            }
        }
    }
}
