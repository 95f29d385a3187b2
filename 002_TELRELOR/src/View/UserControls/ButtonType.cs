/*
 * Dialog answer; No is 0, so a default value reads as No.
 */
using System.Windows;
using TELRELOR.BO;

namespace TELRELOR.View.UserControls
{
    public enum ButtonType
    {
        No,
        Yes
    }
}
