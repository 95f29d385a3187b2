using ServiceAccess.VidyoPortalUser;
using TELRELOR.View.Config;
using TELRELOR.View.Index;

namespace TELRELOR.View
{
    /// <summary>
    /// Opens the windows that several screens ask for: one settings window at a time.
    /// </summary>
    public static class WindowManager
    {
        /// <summary>
        /// The settings window while it is open, else null.
        /// </summary>
        public static WindowConfig ConfigWin { get; private set; }

        /// <summary>
        /// Shows the settings window, creating it when none is open, and returns it.
        /// </summary>
        public static WindowConfig ShowConfigWindow()
        {
            if (ConfigWin == null)
            {
                ConfigWin = new WindowConfig();
                ConfigWin.Closed += (s, e) => ConfigWin = null;
            }
            ConfigWin.Show();
            ConfigWin.Activate();
            return ConfigWin;
        }

        /// <summary>
        /// Shows the QR code and link of the given room.
        /// </summary>
        public static void ShowShareLinkWindow(Entity user)
        {
            new WindowShareLink { User = user }.Show();
        }
    }
}
