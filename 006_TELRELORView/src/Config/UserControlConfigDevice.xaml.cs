/*
 * Shows and edits the device part of a Vidyo client configuration: echo cancellation, automatic
 * gain control, and the chosen microphone, speaker and camera. Assigning StrucConfig stores the
 * structure, sets both toggles from its flags and rebuilds the three device lists through SetMic,
 * SetSpeaker and SetCamera. The event handlers then write the user's choices into
 * Config.strucConfig rather than into the stored vidConfig field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELRELOR.Interface;

namespace TELRELOR.View.Config
{
    public partial class UserControlConfigDevice : BaseUserControl, IConfig
    {
        /// <summary>
        /// Holds the last structure assigned through StrucConfig; only the getter reads it back.
        /// </summary>
        ServiceAccess.Vidyo32.VidyoClientRequestConfiguration vidConfig;
        public UserControlConfigDevice()
        {
            InitializeComponent();
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        #region IConfig 成员

        /// <summary>
        /// The setter writes to named controls, so it can only run after InitializeComponent; a
        /// non-zero flag value checks its toggle.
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

                littlebuttonECHO.IsChecked = (value.enableEchoCancellation != 0);
                littlebuttonAGC.IsChecked = (value.enableAudioAGC != 0);

                // Each list is rebuilt from the name array, its count and the current index, and
                // the array must hold at least count names or the indexing throws.
                SetMic(value.GetMicrophones(), value.numberMicrophones,value.currentMicrophone);
                SetSpeaker(value.GetSpeakers(), value.numberSpeakers, value.currentSpeaker);
                SetCamera(value.GetCameras(), value.numberCameras, value.currentCamera);
            }
        }

        /// <summary>
        /// Clears the list, adds one item per name with four leading spaces, then selects one item;
        /// with a count of zero the list stays empty and nothing is selected.
        /// </summary>
        private void SetMic(String[] mic,uint nummic,uint currentmic)
        {
            listboxmic.Items.Clear();
            if (nummic != 0)
            {
                ListBoxItem[] q = new ListBoxItem[nummic];
                for (int i = 0; i < nummic; i++)
                {
                    q[i] = new ListBoxItem();
                    q[i].Content = "    " + mic[i];
                    listboxmic.Items.Add(q[i]);
                }

                // A single device is selected whatever currentmic holds, so count 1 with index 7
                // still selects entry 0.
                if (nummic == 1)
                {
                    q[0].IsSelected = true;
                }
                else
                {
                    // An index above 50 or past the last device falls back to the first entry. For
                    // example, with 3 microphones and currentmic 60 or 3, entry 0 is selected.
                    if (currentmic > 50 || currentmic >= nummic) currentmic = 0;
                    q[currentmic].IsSelected = true;
                }
            }
        }
        /// <summary>
        /// Same steps as SetMic for speakers, including the fallback to entry 0 for an index above
        /// 50 or past the end.
        /// </summary>
        private void SetSpeaker(String[] speaker, uint numspeaker, uint currentspeaker)
        {
            listboxspeaker.Items.Clear();
            if (numspeaker != 0)
            {
                ListBoxItem[] q = new ListBoxItem[numspeaker];
                for (int i = 0; i < numspeaker; i++)
                {
                    q[i] = new ListBoxItem();
                    q[i].Content = "    "+speaker[i];
                    listboxspeaker.Items.Add(q[i]);
                }

                if (numspeaker == 1)
                {
                    q[0].IsSelected = true;
                }
                else
                {
                    if (currentspeaker > 50 || currentspeaker >= numspeaker) currentspeaker = 0;
                    q[currentspeaker].IsSelected = true;
                }
            }
        }
        /// <summary>
        /// Same steps as SetMic for cameras.
        /// </summary>
        private void SetCamera(String[] camera, uint numcamera, uint currentcamera)
        {
            listboxcamera.Items.Clear();
            if (numcamera != 0)
            {
                ListBoxItem[] q = new ListBoxItem[numcamera];
                for (int i = 0; i < numcamera; i++)
                {
                    q[i] = new ListBoxItem();
                    q[i].Content = "    "+camera[i];
                    listboxcamera.Items.Add(q[i]);
                }

                if (numcamera == 1)
                {
                    q[0].IsSelected = true;
                }
                else
                {
                    if (currentcamera > 50 || currentcamera >= numcamera) currentcamera = 0;
                    q[currentcamera].IsSelected = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, as right after Items.Clear, and the guard
        /// keeps it from being cast to uint as 4294967295. Items were added in array order, so the
        /// index matches the device array.
        /// </summary>
        private void listboxmic_Selected(object sender, RoutedEventArgs e)
        {
            if ((sender as ListBox).SelectedIndex >= 0)
                Config.strucConfig.currentMicrophone = (uint)(sender as ListBox).SelectedIndex;
        }

        private void listboxspeaker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListBox).SelectedIndex >= 0)
                Config.strucConfig.currentSpeaker = (uint)(sender as ListBox).SelectedIndex;
        }

        private void listboxcamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListBox).SelectedIndex >= 0)
                Config.strucConfig.currentCamera = (uint)(sender as ListBox).SelectedIndex;
        }

        /// <summary>
        /// Copies the toggle's state into Config.strucConfig as VidyoBool 1 or 0 when the mouse
        /// button is released over it.
        /// </summary>
        private void littlebuttonECHO_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Config.strucConfig.enableEchoCancellation = (ServiceAccess.Vidyo32.VidyoBool)(littlebuttonECHO.IsChecked ? 1 : 0);
        }

        private void littlebuttonAGC_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Config.strucConfig.enableAudioAGC = (ServiceAccess.Vidyo32.VidyoBool)(littlebuttonAGC.IsChecked ? 1 : 0);
        }
    }
}
