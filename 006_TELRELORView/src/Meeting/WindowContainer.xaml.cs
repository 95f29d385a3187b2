using System.Windows;
using TELRELOR.Interface;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// 工具条按钮上方弹出的容器：音量、共享列表或画面数
    /// </summary>
    public partial class WindowContainer : BaseWindow
    {
        private static WindowContainer container;

        private WindowContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the container for the button's type just above the button; a second call for the
        /// same type closes it.
        /// </summary>
        public static void GetWindowContainer(ContainerType type, UserControlControlButton button)
        {
            bool same = container != null && (ContainerType)container.Tag == type;
            container?.Close();
            if (same) return;
            container = new WindowContainer { Tag = type };
            switch (type)
            {
                case ContainerType.Speaker:
                case ContainerType.Microphone:
                    container.content.Content = new UserControlGetValue(type);
                    break;
                case ContainerType.LocalExeList:
                case ContainerType.ServerExeList:
                    container.content.Content = new UserControlShare { IsServerShare = type == ContainerType.ServerExeList };
                    break;
                default:
                    container.content.Content = new UserControlParticipantsLimit();
                    break;
            }
            Point p = button.PointToScreen(new Point(0, 0));
            container.Left = p.X / Tool.WinAPI.Proportion;
            container.Show();
            container.Top = p.Y / Tool.WinAPI.Proportion - container.ActualHeight;
        }

        /// <summary>
        /// Called through Interaction when a choice is made or the video is clicked.
        /// </summary>
        public void CloseWindowContainer(object param)
        {
            Close();
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            if (container == this) container = null;
        }
    }
}
