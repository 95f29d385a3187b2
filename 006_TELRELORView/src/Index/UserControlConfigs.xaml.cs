/*
 * Code-behind for a user control that only loads its XAML-defined layout when constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlConfigs.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlConfigs : UserControl
    {
        public UserControlConfigs()
        {
            InitializeComponent();

        }
    }
}
