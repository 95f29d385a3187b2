/*
 * A login input field that shows either an editable combo box (for Address or Username) or a
 * password box, with an icon and a placeholder label chosen by the Type setter. The Text property
 * reads and writes whichever of the two inputs the current type uses. The change handlers hide the
 * placeholder label while the active input holds text and show it again when it is empty. Strings
 * given to ItemsArray are added to the combo box list, and picking one copies it into the editable
 * text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TELRELOR.View.UserControls
{
    /// <summary>
    /// UserControlLoginTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlLoginTextBox : UserControl
    {
        public enum TextBoxType
        {
            Address,
            Username,
            Password
        }

        private TextBoxType type;
        /// <summary>
        /// Any value other than Address or Username takes the password branch. A default
        /// placeholder is filled in only when none is set, so a Placehold assigned before Type is
        /// kept. One assigned after Type replaces the label directly.
        /// </summary>
        public TextBoxType Type
        {
            get { return type; }
            set {
                type = value;
                if (value == TextBoxType.Address)
                {
                    image.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/login/net.png"));
                    if (string.IsNullOrEmpty(placehold))
                    {
                        placehold = "请输入或选择地址";
                    }
                }
                else if (value == TextBoxType.Username)
                {
                    image.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/login/name@2x.png"));
                    if (string.IsNullOrEmpty(placehold))
                    {
                        placehold = "请输入账号";
                    }
                }
                else
                {
                    image.Source = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/login/password@2x.png"));
                    if (string.IsNullOrEmpty(placehold))
                    {
                        placehold = "请输入密码";
                    }
                }
                label.Content = placehold;
                comboBox.Visibility = value == TextBoxType.Password ? Visibility.Collapsed : Visibility.Visible;
                passwordBox.Visibility = value == TextBoxType.Password ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The backing field starts as Address, the first enum member. So until Type is set, Text
        /// reads and writes the combo box.
        /// </summary>
        public string Text
        {
            get {
                if (type == TextBoxType.Password)
                {
                    return passwordBox.Password;
                }
                else
                {
                    return comboBox.Text;
                }
                
            }
            set {
                if (type == TextBoxType.Password)
                {
                    passwordBox.Password = value;
                }
                else
                {
                    comboBox.Text = value;
                }
                
            }
        }

        private string[] itemsArray;
        /// <summary>
        /// Write-only. Each assignment appends to the combo box items without clearing them, so
        /// items from earlier assignments stay in the list. A null or empty array adds nothing.
        /// </summary>
        public string[] ItemsArray
        {
            set
            {
                itemsArray = value;
                if (itemsArray!= null && itemsArray.Count() != 0)
                {
                    foreach (var item in itemsArray)
                    {
                        comboBox.Items.Add(item);
                    }
                }
            }
        }

        private string placehold;
        public string Placehold
        {
            get { return placehold; }
            set { placehold = value;
            label.Content = value;
            }
        }
        public UserControlLoginTextBox()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb != null)
            {
                // An empty string and a null Text both count as empty, so the placeholder label
                // shows.
                label.Visibility = String.IsNullOrEmpty(tb.Text) ?
                   Visibility.Visible : Visibility.Collapsed;
            }
        }

        
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var pwd = sender as PasswordBox;
            if (pwd != null)
            {
                label.Visibility = String.IsNullOrEmpty(pwd.Password) ?
                   Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void comboBoxTextChanged(object sender, RoutedEventArgs e)
        {
            var pwd = sender as ComboBox;
            if (pwd != null)
            {
                label.Visibility = String.IsNullOrEmpty(pwd.Text) ?
                   Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// SelectedItem is cast to string, so a null selection or a non-string item leaves the
        /// typed text unchanged.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var pwd = comboBox.SelectedItem as string;
            if (!string.IsNullOrEmpty(pwd))
            {
                comboBox.Text = pwd;
            }
        }
    }
}
