/*
 * A password input with a hint label. The background label shows only while the box is empty, and
 * Passwd returns the entered text after optional validation. With Verification on, which is the
 * default, a non-empty password must be 6 to 12 ASCII letters or digits, or else Passwd returns
 * null. An empty password passes through as an empty string. FlashIt moves keyboard focus into the
 * box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace TELRELOR.View.Config
{
    /// <summary>
    /// 密码输入框
    /// </summary>
    public partial class UserControlPasswordBox : UserControl
    {
        #region 权限验证属性
        /// <summary>
        /// 获取获取或设置是否进行权限验证。
        /// </summary>
        private bool verification = true;
        /// <summary>
        /// 获取或设置是否进行权限验证。
        /// </summary>
        public bool Verification
        {
            get { return verification; }
            set { verification = value; }
        }
        #endregion

        #region 密码属性

        /// <summary>
        /// 返回密码。当输入不合法是返回null。
        /// </summary>
        public string Passwd
        {
            get 
            {
                if (Verification
                    && passwordBox.Password != string.Empty
                    && !IsRightPW(passwordBox.Password))
                    return null;
                else
                    return passwordBox.Password; 
            }
        }

        /// <summary>
        /// 设置提示信息文字。
        /// </summary>
        public string Text
        {
            set { labelNotice.Content = value; }
        }
        #endregion

        /// <summary>
        /// 构造函数。
        /// </summary>
        public UserControlPasswordBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 验证输入是否合理。
        /// </summary>
        /// <param name="passwd"></param>
        /// <returns></returns>
        private bool IsRightPW(string passwd)
        {
            // Length is checked first, so the pattern only runs on passwords of 6 to 12
            // characters. For example, "abc12" fails on length and "abc_123" fails the pattern.
            bool re = passwd.Length >= 6 && passwd.Length <=12;
            if (!re)
                return re;
            Regex r = new Regex(@"^[A-Za-z0-9]+$");
            re = r.IsMatch(passwd);
            return re;
        }

        /// <summary>
        /// 密码改变。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the label's layout space, so nothing shifts when typing starts.
            labelBack.Visibility = string.IsNullOrEmpty(passwordBox.Password) ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// 获得焦点
        /// </summary>
        public void FlashIt()
        {
            passwordBox.Focus();
        }
    }
}
