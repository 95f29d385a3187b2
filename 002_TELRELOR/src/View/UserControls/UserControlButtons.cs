using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// A button that reports a click as MouseClick.
    /// </summary>
    public class UserControlImageButton : Button
    {
        public event EventHandler MouseClick;

        protected override void OnClick()
        {
            base.OnClick();
            MouseClick?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A toggle button (on: checked).
    /// </summary>
    public class UserControlImgToggleButton : ToggleButton
    {
    }

    /// <summary>
    /// The meeting window's title: the meeting's name in labelTitle.
    /// </summary>
    public class UserControlMeetingTitle : UserControl
    {
        public Label labelTitle = new Label();

        public UserControlMeetingTitle()
        {
            Content = labelTitle;
        }
    }

    /// <summary>
    /// A text box that shows its label as its text.
    /// </summary>
    public class UserControlTextOK : TextBox
    {
        public string Label { get { return Text; } set { Text = value; } }

        public Brush LabelBackground { get { return Background; } set { Background = value; } }
    }
}
