/*
 * The result returned by a message dialog: which button the user pressed.
 */
using System.Windows;
using System.Windows.Controls;
using TELRELOR.View.Index;
using TELRELOR.Interface;

namespace TELRELOR.View.UserControls
{
    public enum ButtonType
    {
        No,
        Yes
    }
}
