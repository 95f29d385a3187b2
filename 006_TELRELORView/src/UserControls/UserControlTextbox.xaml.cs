/*
 * These enumerations hold a yes/no button choice and an input field kind.
 */
namespace TELRELOR.View.UserControls
{
    public enum ButtonType
    {
        No = 0,
        Yes = 1
    }

    /// <summary>
    /// The values start at 1, so a default value of 0 matches no member.
    /// </summary>
    public enum UserControlTextType
    {
        Username = 1,
        Password = 2,
        ComboBox = 3
    }
}
