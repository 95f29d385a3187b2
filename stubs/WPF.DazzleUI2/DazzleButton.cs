// Stand-in for WPF.DazzleUI2's DazzleButton (a styled button): a plain WPF button.
namespace WPF.DazzleUI2.Controls
{
    public class DazzleButton : System.Windows.Controls.Button { }
}
