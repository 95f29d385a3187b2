/*
 * Input field kinds numbered from 1, so the default 0 matches none.
 */
using System.Windows.Controls;

namespace TELRELOR.View.UserControls
{
    public enum UserControlTextType
    {
        Username = 1,
        Password = 2,
        ComboBox = 3
    }
}
