/*
 * Second loading indicator with no logic of its own beyond InitializeComponent.
 */
namespace TELRELOR.View.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// UserControlLoading2.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlLoading2 : UserControl
    {
        public UserControlLoading2()
        {
            this.InitializeComponent();
        }
    }
}
