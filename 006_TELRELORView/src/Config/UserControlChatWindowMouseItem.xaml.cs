/*
 * A small image-and-label button that acts as either a radio button or a checkbox, swapping its
 * image between checked and unchecked states. Clicking the image toggles a checkbox or checks a
 * radio button. Checking a radio button unchecks each sibling button in the same parent Grid that
 * has the same Group but a different MyContent. Every assignment to IsChecked raises
 * isCheckedChanged, and any change of IsEnabled resets the button to unchecked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TELRELOR.Interface;

namespace TELRELOR.View.Config
{
    /// <summary>
    /// 小的按钮。
    /// </summary>
    public partial class UserControlLittleButton : BaseUserControl
    {
        #region 委托
        public delegate void IsCheckedChanged(object sender, EventArgs e);
        #endregion
        #region 事件
        public event IsCheckedChanged isCheckedChanged;
        #endregion
        #region 属性部分
        public enum LittleButtonType
        {
            radiobutton = 0x01,
            checkbox = 0x02,
        }
        private string myContent = "";
        private bool isChecked = false;
        /// <summary>
        /// The type decides which images IsChecked loads and whether a click toggles or only
        /// checks.
        /// </summary>
        private LittleButtonType type = LittleButtonType.radiobutton;
        /// <summary>
        /// Radio buttons exclude each other only when their Group values match, and every button
        /// starts in group 0.
        /// </summary>
        private int group = 0;
        private string basedire = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserControlLittleButton()
        {
            InitializeComponent();
            // A change of IsEnabled in either direction clears the check state, which also raises
            // isCheckedChanged.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(UserControlLittleButton_IsEnabledChanged);
        }

        void UserControlLittleButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsChecked = false;
        }
        /// <summary>
        /// 获取和设置按钮的内容。
        /// </summary>
        public string MyContent
        {
            set
            {
                myContent = value;
                this.LabelLittleButton.Content = value;
            }
            get
            {
                return myContent;
            }
        }
        /// <summary>
        /// 获取和设置按钮的类型。
        /// </summary>
        public LittleButtonType Type
        {
            set
            {
                type = value;
            }
            get
            {
                return type;
            }
        }
        /// <summary>
        /// 获取和设置按钮的组标志。(用于单选组）
        /// </summary>
        public int Group
        {
            set
            {
                group = value;
            }
            get
            {
                return group;
            }
        }
        /// <summary>
        /// 获取或设置按钮是否选中。
        /// </summary>
        public bool IsChecked
        {
            set
            {
                isChecked = value;
                if (isChecked)
                {//选中该控件
                    if (type == LittleButtonType.radiobutton)
                    {
                        // The siteoforigin pack URI loads the images from the Skin folder beside
                        // the application at run time, so those files must exist there.
                        ImageLittleButton.Source = new BitmapImage(new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/config/Radio buttonson.png"));
                        // A checked radio button must sit directly in a Grid, because Parent is
                        // cast to Grid and its Children are enumerated.
                        foreach (UIElement ui in (this.Parent as Grid).Children)
                            if (ui is UserControlLittleButton)
                            {
                                // Buttons are told apart by MyContent, so two buttons in one group
                                // with the same content do not uncheck each other. Unchecking a
                                // sibling runs this setter on it, which raises that sibling's
                                // event.
                                if ((ui as UserControlLittleButton).Group == this.Group
                                    && (ui as UserControlLittleButton).MyContent != this.MyContent)
                                {
                                    (ui as UserControlLittleButton).IsChecked = false;
                                }
                            }
                    }
                    else
                        ImageLittleButton.Source = new BitmapImage(new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/config/Check boxon.png"));
                }
                else
                {
                    if (type == LittleButtonType.radiobutton)
                        ImageLittleButton.Source = new BitmapImage(new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/config/Radio buttons.png"));
                    else
                        ImageLittleButton.Source = new BitmapImage(new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/config/Check box.png"));
                }
                // Raised on every assignment, even when the value is unchanged, such as a click on
                // a radio button that is already checked.
                if (isCheckedChanged != null)
                    isCheckedChanged(this, new EventArgs());
            }
            get
            {
                return isChecked;
            }
        }
        #endregion
        #region 实现父类抽象方法
        //覆盖基类方法
        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {
        }
        #endregion
        #region 按钮点击事件
        /// <summary>
        /// 按钮单击。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageLittleButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A radio button can only be checked by a click. It becomes unchecked when another
            // button in its group is checked or when IsEnabled changes.
            if (Type == LittleButtonType.checkbox)
                IsChecked = !IsChecked;
            else
                IsChecked = true;
        }
        #endregion
    }
}
