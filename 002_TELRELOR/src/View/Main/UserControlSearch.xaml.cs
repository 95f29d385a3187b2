/*
 * A search box that polls its own text every 500 ms instead of reacting to each keystroke. It
 * raises SearchTextChange only when the trimmed text differs from the last text it reported. The
 * timer is created on Loaded and stopped on Unloaded. Its ticks run off the UI thread, so each
 * tick moves onto the dispatcher before it reads the TextBox, and subscribers get the event on the
 * UI thread. Typing only toggles the clear icon, and clearing the box is reported on the next
 * tick.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELRELOR.View.Main
{
    /// <summary>
    /// UserControlSearch.xaml
    /// </summary>
    public partial class UserControlSearch : UserControl
    {
        /// <summary>
        /// 文本框搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="text">模糊搜索的文本</param>
        public delegate void delegateTextChange(object sender,string text);

        public event delegateTextChange SearchTextChange;


        /// <summary>
        /// 搜索条件，搜索关键字
        /// </summary>
        public string Text
        {
            get
            {
                // Trimming means that adding or removing only outer spaces ("ab" to "ab ") never
                // starts a new search.
                return textboxSearch.Text.Trim();
            }
        }

     
        private System.Timers.Timer searchTimer;

        public UserControlSearch()
        {
            InitializeComponent();
            

            this.Loaded += UserControlSearch_Loaded;
            this.Unloaded += UserControlSearch_Unloaded;
            this.textboxSearch.TextChanged += TextboxSearch_TextChanged;
            this.imagedeleted.MouseLeftButtonUp += Imagedeleted_MouseLeftButtonUp;
            this.textboxSearch.KeyUp += TextboxSearch_KeyUp;
        }

        private void UserControlSearch_Unloaded(object sender, RoutedEventArgs e)
        {
            SetSearchTimerState(false);
            
        }

        private void UserControlSearch_Loaded(object sender, RoutedEventArgs e)
        {
            SetSearchTimerState(true);
        }

        private void TextboxSearch_KeyUp(object sender, KeyEventArgs e)
        {
            
        }

        private void Imagedeleted_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.textboxSearch.Text = string.Empty;
        }

        private void TextboxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            string text = textBox.Text;
            // The icon uses the untrimmed text, so a box holding only spaces still shows it.
            imagedeleted.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 设置定时器的状态
        /// </summary>
        /// <param name="start">true 是开启定时器，false 是终止定时器</param>
        public void SetSearchTimerState(bool start)
        {
            if (start)
            {
                // Any existing timer is stopped and dropped first, so a second Loaded does not
                // leave two timers reporting the same change.
                if (searchTimer != null)
                {
                    searchTimer.Stop();
                    searchTimer = null;
                }
                searchTimer = new System.Timers.Timer();
                searchTimer.Interval = 500;
                searchTimer.Elapsed += SearchTimer_Elapsed;
                searchTimer.Start();
            }
            else
            {
                searchTimer?.Stop();
                searchTimer = null;
            }
        }

        /// <summary>
        /// Holds the last reported text. It starts empty, so an empty box reports nothing, and it
        /// survives unload, so reloading with unchanged text reports nothing either.
        /// </summary>
        private string strTemp = string.Empty;
        private void SearchTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //每500毫秒检查一次搜索条件，条件有变化时才按此条件搜索
            this.Dispatcher.Invoke(new Action(()=>
            {
                // Edits made between ticks collapse into one report: typing "ab" then deleting
                // back to "a" within 500 ms reports only "a".
                string t = this.Text;
                if (t != strTemp)
                {
                    strTemp = t;
                    SearchTextChange?.Invoke(this, t);
                }
            }));
        }



    }
}
