using TELRELOR.Interface;

namespace TELRELOR.BO
{
    /// <summary>
    /// The program's single objects under the names 002's code uses: the same ones IApp holds.
    /// </summary>
    public static class Resource
    {
        public static IAppFlow IAppFlow => IApp.IAppFlow;
        public static IVidyoFlow IVidyoFlow => IApp.IVidyoFlow;
        public static bool VidyoLogicStarted => IApp.IResources.VidyoLogicStarted;
        public static TELRELOR.Conference Conference => (TELRELOR.Conference)IApp.IResources.Conference;
        public static LoginUser User => (LoginUser)IApp.IResources.User;
        public static IChat ChatFactory => IApp.IResources.ChatFactory;
        public static ILive Live => IApp.IResources.Live;

        /// <summary>
        /// What the login web service answered for the signed-in account; its share flag and period go on the user.
        /// </summary>
        public static AppBackParam LoginValue
        {
            get => loginValue;
            set
            {
                loginValue = value;
                User.IsShareQRCode = value.IsShare;
                User.SharePeriod = value.SharePeriod;
            }
        }
        static AppBackParam loginValue = new AppBackParam();

        /// <summary>
        /// Forgets the signed-in account and its meeting, so the next login starts clean.
        /// </summary>
        public static void ClearUserData()
        {
            IApp.IResources.User = new LoginUser();
            IApp.IResources.Conference = new TELRELOR.Conference();
            LoginValue = new AppBackParam();
            IApp.IResources.Live.CoId = null;
        }
    }

    /// <summary>
    /// The login web service's result for an account.
    /// </summary>
    public class AppBackParam
    {
        public string msg { get; set; }
        public string msgType { get; set; }
        public string portal { get; set; }
        public bool Agrees { get; set; }
        public bool IsShare { get; set; }
        public int SharePeriod { get; set; }
        public string roleUrl { get; set; }
        /// <summary>
        /// The company whose live broadcasts are listed.
        /// </summary>
        public string coId { get; set; }
        public UserRole AppUserRole { get; set; } = new UserRole();

        public class UserRole
        {
            public bool IsEnterpriserAdmin { get; set; }
            public bool HasContactRole { get; set; }
        }
    }
}
