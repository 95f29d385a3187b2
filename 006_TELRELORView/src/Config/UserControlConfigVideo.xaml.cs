/*
 * Shows and edits the video preference of a Vidyo client configuration through radio-style
 * UserControlLittleButton controls. Assigning StrucConfig checks the button that matches the
 * stored preference. Checking a button writes its preference into Config.strucConfig, mapped from
 * the control's name. The handler for the advance button enables or disables every group 2 button
 * in videoGrid and writes no preference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;

namespace TELRELOR.View.Config
{
    public partial class UserControlConfigVideo : BaseUserControl,IConfig
    {
        ServiceAccess.Vidyo32.VidyoClientRequestConfiguration vidConfig;
		
        public UserControlConfigVideo()
        {
            InitializeComponent();
        }

        public override void FillLanguageToObject(ILanguage Language)
        { 
        }

        #region IConfig 成员

        /// <summary>
        /// The setter sets IsChecked on at most one button and clears none of the others directly.
        /// </summary>
        public ServiceAccess.Vidyo32.VidyoClientRequestConfiguration StrucConfig
        {
            get
            {
                return vidConfig;
            }
            set
            {
                vidConfig = value;
                GetVideoVideoPreferences(value.videoPreferences);
            }
        }

        #endregion

        /// <summary>
        /// Maps the preference to one button and sets its IsChecked to the control's IsEnabled, so
        /// on a disabled control that button ends up unchecked instead of checked.
        /// </summary>
        private void GetVideoVideoPreferences(ServiceAccess.Vidyo32.VidyoClientVideoPreferences a)
        {
            switch (a)
            {
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.highQuality:
                    radiobuttonBEST_QUALITY.IsChecked = IsEnabled;
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.highFrameRate:
                    // raidobuttonBEST_FRAMERATE is the control's declared name, and
                    // radiobutton_isCheckedChanged matches the same spelling.
                    raidobuttonBEST_FRAMERATE.IsChecked = IsEnabled;
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.highSpatialResolution:
                    radiobuttonBEST_RESOLUTION.IsChecked = IsEnabled;
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.limitedBandwidth:
                    radiobuttonLIMITED_BANDWIDTH.IsChecked = IsEnabled;
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_360p_30fps:
                    radiobutton360p30.IsChecked = IsEnabled;
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_720p_30fps:
                    radiobutton720p30.IsChecked = IsEnabled;
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_450p_30fps:
                    radiobutton450p30.IsChecked = IsEnabled;
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_1080p_30fps:
                    radiobutton1080p30.IsChecked = IsEnabled;
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_720p_15fps:
                    radiobutton720p15.IsChecked = IsEnabled;
                    break;
                // These values and any unlisted value have no button here, so every button keeps
                // its current check state.
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.customized:
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_180p_30fps:
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_270p_30fps:
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_270p_15fps:
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_180p_15fps:
                    break;
                case ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_360p_15fps:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only direct children of videoGrid are visited, so buttons nested inside other panels are
        /// not touched. Checking enables all group 2 buttons and unchecking disables them; their
        /// check states stay as they were either way.
        /// </summary>
        private void radiobuttonAdvance_isCheckedChanged(object sender, EventArgs e)
        {
            if ((sender as UserControlLittleButton).IsChecked)
            {
                foreach (object x in videoGrid.Children)
                {
                    if (x is UserControlLittleButton && (x as UserControlLittleButton).Group == 2)
                    {
                        (x as UserControlLittleButton).IsEnabled = true;
                    }
                }
            }
            else
            {
                foreach (object x in videoGrid.Children)
                {
                    if (x is UserControlLittleButton && (x as UserControlLittleButton).Group == 2)
                    {
                        (x as UserControlLittleButton).IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only a button that turns checked writes a value, and uncheck events are ignored, so the
        /// preference is whatever the last checked button set. The case labels must match the XAML
        /// control names exactly; a renamed control falls to default and changes nothing.
        /// </summary>
        private void radiobutton_isCheckedChanged(object sender, EventArgs e)
        {
            if ((sender as UserControlLittleButton).IsChecked)
            {
                switch ((sender as UserControlLittleButton).Name)
                {
                    case "radiobuttonBEST_QUALITY":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.highQuality;
                        break;
                    case "raidobuttonBEST_FRAMERATE":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.highFrameRate;
                        break;
                    case "radiobuttonBEST_RESOLUTION":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.highSpatialResolution;
                        break;
                    case "radiobuttonLIMITED_BANDWIDTH":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.limitedBandwidth;
                        break;
                    // Advance leaves the stored preference unchanged; its effect comes only
                    // through radiobuttonAdvance_isCheckedChanged enabling the group 2 buttons.
                    case "radiobuttonAdvance":
                        break;
                    case "radiobutton360p30":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_360p_30fps;
                        break;
                    case "radiobutton720p30":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_720p_30fps;
                        break;
                    case "radiobutton450p30":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_450p_30fps;
                        break;
                    case "radiobutton1080p30":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_1080p_30fps;
                        break;
                    case "radiobutton720p15":
                        Config.strucConfig.videoPreferences = ServiceAccess.Vidyo32.VidyoClientVideoPreferences.resolution_720p_15fps;
                        break;
                    default:
                        break;
                }
            }
        }

        
    }
}
