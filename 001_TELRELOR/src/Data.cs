/*
 * Holds the login screen's cached data and builds it in GetData from a serialized file, a registry
 * value or defaults. When the file exists, it supplies the user fields and the registry value
 * supplies the domain list. Otherwise the registry value is first read as a whole Data object and,
 * failing that, as a domain list. Wherever no non-empty domain list is read, the default list is
 * used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tools;
using TELRELOR.Interface;

namespace TELRELOR
{
    /// <summary>
    /// Local cache user data class [Serialized binary] Login interface cache data
    /// </summary>
    [Serializable]
    public class Data : ILoginData
    {
        /// <summary>
        /// Cache the user password
        /// </summary>
        public String UserPass
        {
            set;
            get;
        }

        /// <summary>
        /// cache Login interface User List
        /// </summary>
        public List<String> UserNames
        {
            set;
            get;
        }
        /// <summary>
        /// Current selected server address
        /// </summary>
        public string SelectedAddress { get; set; }
        /// <summary>
        /// List of domain names
        /// </summary>
        public List<string> LoginDomains { get; set; }
        /// <summary>
        /// Returns the autofilled site
        /// </summary>
        public string AddressFillName
        {
            get
            {
                return string.Format("http://{0}/pages/Ztuser/l.do?", SelectedAddress);
            }
        }

        /// <summary>
        /// The constructor is private, so other classes obtain instances through GetData.
        /// </summary>
        private Data() { }
        /// <summary>
        ///获取当前的Data对象
        /// </summary>
        /// <returns></returns>
        public static Data GetData()
        {
            Data data = new Data();
            //进行反序列化
            if (File.Exists(TELRELOR.Interface.Constant.LOGIN_FILE_PATH + "data.dat"))
            {
                try
                {
                    // If the load fails, an empty Data is used and the domain loading below still
                    // runs.
                    data = ClassFactory.LoadClass<Data>(TELRELOR.Interface.Constant.LOGIN_FILE_PATH + "data.dat");
                }
                catch (Exception)
                {
                    data = new Data();
                }
                try
                {
                    string txt = string.Empty;
                    // The registry value is Base64 text holding a JSON list of domains; a missing
                    // or empty value leaves the domains from the file.
                    txt = RegistryHelper.GetRegistryKeyValue("SOFTWARE\\Solranor\\versions\\1\\1", "data");
                    if (!string.IsNullOrEmpty(txt))
                        data.LoginDomains = Json.JsonToObject<List<string>>(Tools.Base64.Base64ToString(txt));
                    if (data.LoginDomains == null || data.LoginDomains.Count == 0)
                        data.LoginDomains = Constant.DEFAULT_DOMAIN_LIST;
                }
                catch (Exception)
                {
                    data.LoginDomains = Constant.DEFAULT_DOMAIN_LIST;
                }
            }
            else//进行反序列化
            {
                try
                {
                    Data OldData = null;
                    string jsonData = string.Empty;
                    // The same registry value is read here, but it is first tried as a whole Data
                    // object.
                    jsonData = RegistryHelper.GetRegistryKeyValue("SOFTWARE\\Solranor\\versions\\1\\1", "data");
                    if (!string.IsNullOrEmpty(jsonData))
                        OldData = Json.JsonToObject<Data>(Tools.Base64.Base64ToString(jsonData));
                    if (OldData != null)
                    {
                        data = OldData;
                        // A Data read from the registry is kept, but its domain list is always
                        // replaced by the default.
                        data.LoginDomains = Constant.DEFAULT_DOMAIN_LIST;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(jsonData))
                            data.LoginDomains = Json.JsonToObject<List<string>>(Tools.Base64.Base64ToString(jsonData));
                        if (data.LoginDomains == null || data.LoginDomains.Count == 0)
                            data.LoginDomains = Constant.DEFAULT_DOMAIN_LIST;
                    }

                }
                catch (Exception)
                {
                    // Any failure in this branch discards everything read so far.
                    data = new Data();
                    data.LoginDomains = Constant.DEFAULT_DOMAIN_LIST;
                }
            }
            return data;
        }

        private string name;

        public string SelecdUserName
        {
            set {
                name = value;
                // Setting a name also records it in UserNames once: the list is created on first
                // use, and Contains stops duplicates, so setting "ann" twice leaves one entry.
                if (UserNames == null)
                    UserNames = new List<string>();
                if (!UserNames.Contains(value))
                    UserNames.Add(name);
            }
            get { return name; }
        }
    }
}
