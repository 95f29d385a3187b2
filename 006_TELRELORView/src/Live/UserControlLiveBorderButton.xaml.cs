/*
 * Shows a red count badge on a small button and re-raises the button's click as this control's own
 * Click event, with the control as sender. Callers write LiveCount to update the badge. When
 * loaded, the control hides or shows itself based on the shared live resource.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELRELOR.View.Live
{
    /// <summary>
    /// 会议室主控制界面左下角那几个小按钮中的 列表中的用户数按钮
    /// </summary>
    public partial class UserControlLiveBorderButton : UserControl
    {
        public static UserControlLiveBorderButton ucLBbtn;
        public event ButtonClick Click;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserControlLiveBorderButton()
        {
            InitializeComponent();
            // The static field always points to the most recently constructed instance.
            ucLBbtn = this;
        }

        /// <summary>
        /// 组合按钮响应单击事件，此类只是UserControl到UserControlButton一个传递载体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Raised only when a handler is attached; the button's RoutedEventArgs are replaced by
            // an empty EventArgs.
            if (Click != null) Click(this, new EventArgs());
        }
        /// <summary>
        /// 用户数量
        /// </summary>
        public int LiveCount
        {
            set
            {
                // Zero hides the badge but leaves its old text in place. Any other value,
                // including a negative one, is shown as written, so 12 displays 12.
                if (value == 0)
                {
                    this.borderRed.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    this.borderRed.Visibility = System.Windows.Visibility.Visible;
                    (this.borderRed.Child as TextBlock).Text = value.ToString();
                }
            }
        }

        public delegate void ButtonClick(object sender, EventArgs e);

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collapsed only when a live resource exists and its CoId is null or empty; when
                // Live is null the control is shown. Any exception leaves the visibility as it
                // was.
                if (Interface.IApp.IResources.Live != null && string.IsNullOrEmpty(Interface.IApp.IResources.Live.CoId))
                {
                    this.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch { }
        }
    }
}
