/*
 * Set-only contract that gives a meeting button two image strings and a changed flag.
 */
using System.Windows;

namespace TELRELOR.View.Meeting
{
    interface IControlButton
    {
        string BackgroundImage { set; }

        string ForegroundImage { set; }

        bool IsChanged { set; }
    }
}
