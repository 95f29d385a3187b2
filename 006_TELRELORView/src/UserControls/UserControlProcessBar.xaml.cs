/*
 * Progress bar control whose code does nothing beyond InitializeComponent.
 */
namespace TELRELOR.View.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// UserControlProcessBar.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlProcessBar : UserControl
    {
        public UserControlProcessBar()
        {
            this.InitializeComponent();
        }
    }
}
