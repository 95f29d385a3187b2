/*
 * A search box whose text is polled by a background thread and forwarded as interaction messages.
 * Typing stores the trimmed text in searchText and toggles the placeholder label, the clear image
 * and the lens image. The thread started on Loaded checks SearchText every 500 ms. When the text
 * has changed, it sends the userSearch message with the new key, or the closeUserSearch message
 * with an empty argument when the text is now empty. Unloaded aborts the thread.
 */
using System.Windows.Controls;
using System.Threading;
using System.Windows.Input;
using System.Windows;
using System;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlSearch.xaml 的交互逻辑
    /// 禅道#1507 搜索好友控件
    /// </summary>
    public partial class UserControlSearch : TELRELOR.Interface.BaseUserControl
    {
        /// <summary>
        /// These are the message names passed to Interaction. UserSearch has only a setter, so
        /// callers can rename the search message but not read it.
        /// </summary>
        string userSearch = "UserSearch";
        string closeUserSearch = "CloseUserSearch";
        /// <summary>
        /// UserSearch
        /// </summary>
        public string UserSearch
        {
            set
            {
                userSearch = value;
            }
        }
        /// <summary>
        /// CloseUserSearch
        /// </summary>
        public string CloseUserSearch
        {
            get
            {
                return closeUserSearch;
            }
            set
            {
                closeUserSearch = value;
            }
        }

        private Thread threadSearch = null;
        private string searchText = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserControlSearch()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 加载时，初始化搜索进程
        /// </summary>
        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting with an empty key makes the thread send closeUserSearch once before it
            // starts polling.
            SearchThreadStart(string.Empty);
        }
        /// <summary>
        ///  控件卸载，释放资源
        /// </summary>
        private void BaseUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (threadSearch != null)
            {
                threadSearch.Abort();
                threadSearch = null;
            }
        }
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                // The setter marshals to the UI thread, so it can be called from worker threads.
                // Setting the textbox fires TextChanged, which then overwrites searchText with the
                // trimmed text.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    textboxSearch.Text = searchText = value;

                }));
            }
        }

        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {

        }

        /// <summary>
        /// 文本框改变时
        /// </summary>
        private void searchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Trimming makes whitespace-only input count as empty. For example, "  ab " is stored
            // as "ab", and that is the key the poller sends.
            searchText = textboxSearch.Text.Trim();
            if (searchText == string.Empty)
            {
                labelSearch.Visibility = System.Windows.Visibility.Visible;
                imagedeleted.Visibility = System.Windows.Visibility.Collapsed;
                imageLen.Visibility = Visibility.Visible;
            }
            else
            {
                labelSearch.Visibility = System.Windows.Visibility.Hidden;
                imagedeleted.Visibility = Visibility.Visible;
                imageLen.Visibility = Visibility.Collapsed;
            }
        }

        private void imagedeleted_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the text raises TextChanged, which brings the placeholder and lens back.
            if (!string.IsNullOrWhiteSpace(textboxSearch.Text))
                textboxSearch.Text = string.Empty;
        }

        private void SearchThreadStart(string strKey)
        {
            // Only one poller runs at a time: a live previous thread is aborted before the new one
            // is created.
            if (threadSearch != null)
            {
                if (threadSearch.IsAlive)
                    threadSearch.Abort();
                threadSearch = null;
            }
            threadSearch = new Thread(() =>
            {
                // Any exception, including the abort raised by Unloaded or a restart, ends the
                // loop silently.
                try
                {
                    string key = string.Empty;
                    if (strKey != key)
                    {
                        key = strKey;
                        Interaction(userSearch, strKey);
                    }
                    else
                        Interaction(closeUserSearch, "");
                    while (true)
                    {
                        // Changes made within one 500 ms window merge into one message. For
                        // example, typing "a" and then "ab" inside one interval sends only "ab".
                        Thread.Sleep(500);
                        // The poller reads the field through the getter with no dispatcher call,
                        // and compares it with the last key it sent.
                        if (SearchText != key)
                        {
                            key = SearchText;
                            if (key != string.Empty)
                                Interaction(userSearch, key);
                            else
                                Interaction(closeUserSearch, "");
                        }
                    }
                }
                catch { }

            });
            // As a background thread it does not keep the process alive at shutdown.
            threadSearch.IsBackground = true;
            threadSearch.Start();
        }
    }
}
