/*
 * Shows and edits the auto-answer and show-participant-name flags of a Vidyo client configuration.
 * Assigning StrucConfig sets the two check boxes, and releasing the mouse over either box writes
 * its state into Config.strucConfig.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELRELOR.Interface;

namespace TELRELOR.View.Config
{
    public partial class UserControlConfigOption : BaseUserControl, IConfig
    {
        ServiceAccess.Vidyo32.VidyoClientRequestConfiguration vidConfig;
        public UserControlConfigOption()
        {
            InitializeComponent();
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        #region IConfig 成员

        public ServiceAccess.Vidyo32.VidyoClientRequestConfiguration StrucConfig
        {
            get
            {
                return vidConfig;
            }
            set
            {
                vidConfig = value;
                // The check state depends on IsEnabled. On an enabled control a False flag
                // unchecks the box and any other value checks it. On a disabled control the
                // mapping is inverted, so False shows as checked.
                checkboxAutoAnswer.IsChecked = value.enableAutoAnswer==ServiceAccess.Vidyo32.VidyoBool.False ? !IsEnabled : IsEnabled;
                checkboxShowName.IsChecked = value.enableShowConfParticipantName==0 ? !IsEnabled : IsEnabled;
            }
        }

        #endregion

        private void checkboxAutoAnswer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Config.strucConfig.enableAutoAnswer = (checkboxAutoAnswer.IsChecked ? ServiceAccess.Vidyo32.VidyoBool.True : ServiceAccess.Vidyo32.VidyoBool.False);
        }

        private void checkboxShowName_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Config.strucConfig.enableShowConfParticipantName = (ServiceAccess.Vidyo32.VidyoBool)(checkboxShowName.IsChecked ? 1 : 0);
        }
    }
}
