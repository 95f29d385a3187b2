/*
 * Loading indicator whose only setting in code is ShowText, which shows or collapses the text
 * label.
 */
namespace TELRELOR.View.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    /// <summary>
    /// UserControlLoading.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlLoading : UserControl
    {

        public UserControlLoading()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// 是否显示文字
        /// </summary>
        public bool ShowText
        {
            // Write-only; false collapses the label so it takes no layout space.
            set
            {
                labelText.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
