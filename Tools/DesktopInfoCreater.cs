/*
 * Serializes an anonymous object, so the JSON keys are the member names as written: clientType,
 * fixed to pc, then version, language, os and machineName.
 */
using System;
using Newtonsoft.Json;

namespace Tools
{
    public static class DesktopInfoCreater
    {
        /// <summary>登录时告诉服务器的客户端信息（JSON）</summary>
        public static string CreateDesktopInfo(string version, string language)
        {
            return JsonConvert.SerializeObject(new
            {
                clientType = "pc",
                version,
                language,
                os = Environment.OSVersion.VersionString,
                machineName = Environment.MachineName
            });
        }
    }
}
