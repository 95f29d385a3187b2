/*
 * Wraps a text box, a password box and a combo box behind one input control. The Type setting
 * picks which editor is shown and which one Text and GetFocus use; it starts as Username. Edits in
 * the text or password box raise TextChanged and show a message label only while that box is
 * empty, and Return in the password box raises KeyEnter. Interaction forwards a command by name to
 * every registered observer through reflection.
 */
namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// UserControlText.xaml 的交互逻辑
    /// </summary>  
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using static TELRELOR.Interface.IApp;
    using System.Linq;
    using System.Reflection;

    public partial class UserControlText : UserControl
    {
        /// <summary>
        /// 文本内容发生变化时触发
        /// </summary>
        public event delegateTextChanged TextChanged ;

        public delegate void delegateTextChanged(object sender, EventArgs e);

        public event delegateKeyEnter KeyEnter;

        public delegate void delegateKeyEnter(object sender, EventArgs e);
        /// <summary>
        /// 控件类型
        /// username为文本框，password为密码框，combobox为组合框
        /// </summary>
        public UserControlTextType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                // Only makes the chosen editor visible; the others keep whatever visibility they
                // already have.
                switch (value)
                {
                    case UserControlTextType.Username:
                        this.TextValue.Visibility = Visibility.Visible;                        
                        break; 
                    case UserControlTextType.Password:
                        this.pass.Visibility = Visibility.Visible;
                        break;
                    case UserControlTextType.ComboBox:
                        this.ComboboxValue.Visibility = Visibility.Visible;
                        this.ComboboxValue.SelectionChanged += ComboboxValue_SelectionChanged;
                        break;
                }
                type = value;
            }
        }
        /// <summary>
        /// Defaults to Username, so Text and GetFocus use the text box until Type is set, even
        /// though this field alone changes no visibility.
        /// </summary>
        UserControlTextType type = UserControlTextType.Username;

        private void ComboboxValue_SelectionChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 获取或设置此控件的文本内容
        /// </summary>
        public string Text
        {
            get
            {
                switch (this.type)
                {
                    case UserControlTextType.Username:
                        return this.TextValue.Text;
                    case UserControlTextType.ComboBox:
                        return this.ComboboxValue.Text;
                    case UserControlTextType.Password:
                        return this.pass.Password;
                    default:
                        // Reached only for a value outside the three enum members.
                        return null;
                }
            }
            set
            {
                switch (this.type)
                {
                    case UserControlTextType.Username:
                        this.TextValue.Text = value;
                        break;
                    case UserControlTextType.ComboBox:
                        // Items.Contains compares strings by value, so a known entry is selected
                        // and anything else is typed into the editable text. E.g. with items "a"
                        // and "b", setting "b" selects it, while "c" only fills the text.
                        if (this.ComboboxValue.Items.Contains(value))
                            ComboboxValue.SelectedItem = value;
                        else
                            ComboboxValue.Text = value;
                        break;
                    case UserControlTextType.Password:
                        this.pass.Password = value;
                        break;
                }

            }
        }

        string[] values;
        /// <summary>
        /// 组合框选项内容
        /// </summary>
        public string[] Values
        {
            set
            {
                // Null hides the combo box and switches Type to Username, which shows the text
                // box.
                if (value == null)
                {
                    this.ComboboxValue.Visibility = Visibility.Collapsed;
                    this.Type = UserControlTextType.Username;
                }
                else
                {
                    this.values = value;
                    // Items are appended without clearing, so setting Values twice keeps the
                    // earlier entries.
                    foreach (string s in value)
                        this.ComboboxValue.Items.Add(s);
                }
            }
        }

        public string Image;
        public bool HasFocused
        {
            get
            {
                // Reports only the password box's focus, whatever Type is.
                return this.pass.IsFocused;
            }
        }
    
        
        public UserControlText()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 通过委托调用主窗口的函数
        /// </summary>
        /// <param name="Cmd"></param>
        /// <param name="param"></param>
        public void Interaction(string Cmd, params object[] param)
        {
            // Copies the keys first so the loop keeps going if an invoked method changes the
            // observer collection; the ContainsKey check then skips keys removed in the meantime.
            var Keys = IResources.Observer.Keys.ToArray();
            foreach (string s in Keys)
            {
                if (IResources.Observer.ContainsKey(s))
                {
                    // Looks up a public method named Cmd on each observer's runtime type, and
                    // observers without it are skipped. Several overloads of that name make
                    // GetMethod throw AmbiguousMatchException.
                    MethodInfo v = IResources.Observer[s].GetType().GetMethod(Cmd);
                    if (v != null)
                    {
                        // param must match the method's parameter count and types, or Invoke
                        // throws.
                        v.Invoke(IResources.Observer[s], param);
                    }
                }
            }
        }
        /// <summary>
        /// 设置当前控件显示的消息
        /// </summary>
        public string Message
        {
            set
            {
                this.lableMessage.Content = value;
            }
        }
        /// <summary>
        /// 设置控件图标
        /// </summary>
        public UserControlTextType ImageType
        {
            set
            {
                // ComboBox leaves the current icon unchanged. Pack siteoforigin URIs load the
                // files from the application's launch location at runtime.
                switch (value)
                {
                    case UserControlTextType.Username:
                        this.myimage.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/login/dlicon02.png", UriKind.RelativeOrAbsolute));
                        break;
                    case UserControlTextType.Password:
                        this.myimage.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/YSPimage/login/dlicon03.png", UriKind.RelativeOrAbsolute));
                        break;
                }
            }
        }

        /// <summary>
        /// 清除显示的消息
        /// </summary>
        private void ClearMessage()
        {
            this.lableMessage.Content = "";
        }

        private void ComboboxValue_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 文本内容改变时的操作
        /// </summary>
        private void TextValue_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The inner TextBox, not this control, is passed as sender.
            if (TextChanged != null)
                TextChanged(sender, new EventArgs());
            // Hidden rather than Collapsed keeps the label's space, so the layout does not shift
            // while typing.
            if ((sender as TextBox).Text.ToString() == string.Empty)
                this.lableMessage.Visibility = Visibility.Visible;
            else
                this.lableMessage.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 密码改变时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pass_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Same as TextValue_TextChanged, with the PasswordBox as sender.
            if (TextChanged != null)
                TextChanged(sender, new EventArgs());
            if ((sender as PasswordBox).Password.ToString() == string.Empty)
                this.lableMessage.Visibility = Visibility.Visible;
            else
                this.lableMessage.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 设置框内的值为下拉列表中选中值
        /// </summary>
        private void ComboboxValue_Selected(object sender, RoutedEventArgs e)
        {
            // Expects a selection; with none, SelectedValue is null and ToString throws.
            this.ComboboxValue.Text = this.ComboboxValue.SelectedValue.ToString();
        }

        public void GetFocus()
        {
            switch (this.type)
            {
                case UserControlTextType.Username:
                    this.TextValue.Focus();
                    break;
                case UserControlTextType.Password:
                    this.pass.Focus();
                    break;
                case UserControlTextType.ComboBox:
                    this.ComboboxValue.Focus();
                    break;
            }
        }

        private void pass_KeyDown(object sender, KeyEventArgs e)
        {
            // Unlike TextChanged, KeyEnter passes this control as sender. Key.Return and Key.Enter
            // have the same value.
            if (e.Key == Key.Return)
            {
                if (KeyEnter != null)
                    KeyEnter(this, new EventArgs());
            }     
        }
    }
}
