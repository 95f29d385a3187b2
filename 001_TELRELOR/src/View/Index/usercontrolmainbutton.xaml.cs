/*
 * Defines a Button subclass that carries two ImageSource values as dependency properties, so
 * markup, styles and triggers can bind to them; its visual markup is loaded by InitializeComponent
 * in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELRELOR.View.Index
{
    public partial class UserControlMainButton : Button
    {
        public UserControlMainButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both properties are registered without metadata, so each stays null until it is set;
        /// dependency properties rather than plain fields let bindings and triggers read and change
        /// them.
        /// </summary>
        public static readonly DependencyProperty MySourceProperty = DependencyProperty.Register("MySource", typeof(ImageSource), typeof(UserControlMainButton));
        public static readonly DependencyProperty MyDisableSourceProperty = DependencyProperty.Register("MyDisableSource", typeof(ImageSource), typeof(UserControlMainButton));

        public ImageSource MySource
        {
            get { return (ImageSource)GetValue(MySourceProperty); }
            set { SetValue(MySourceProperty, value); }
        }
        public ImageSource MyDisableSource
        {
            get { return (ImageSource)GetValue(MyDisableSourceProperty); }
            set { SetValue(MyDisableSourceProperty, value); }
        }
    }
}
