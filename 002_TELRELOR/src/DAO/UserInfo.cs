using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TELRELOR.Interface;

namespace TELRELOR.DAO
{
    /// <summary>
    /// An account that signed in on this computer.
    /// </summary>
    public class UserInfo
    {
        public string Domainstr { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsAutoLogin { get; set; }
    }

    public static class UserInfoOperate
    {
        /// <summary>
        /// Records the account in the login data and writes it to the data file that Data.GetData
        /// reads, so the next login window offers its address and name. The password is kept only
        /// for automatic login.
        /// </summary>
        public static void AddUser(UserInfo user)
        {
            Data data = (Data)IApp.IResources.LoginData;
            data.LoginDomains = new List<string>(data.LoginDomains ?? new List<string>());
            if (!data.LoginDomains.Contains(user.Domainstr))
                data.LoginDomains.Insert(0, user.Domainstr);
            data.SelectedAddress = user.Domainstr;
            data.SelecdUserName = user.Username;
            data.UserPass = user.IsAutoLogin ? user.Password : null;
            Directory.CreateDirectory(Constant.LOGIN_FILE_PATH);
            using (FileStream stream = File.Create(Constant.LOGIN_FILE_PATH + "data.dat"))
            {
                new BinaryFormatter().Serialize(stream, data);
            }
        }
    }
}
