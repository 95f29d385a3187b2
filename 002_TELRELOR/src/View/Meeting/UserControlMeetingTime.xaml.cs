/*
 * Shows the current clock time and the time elapsed since the conference start, refreshed each
 * second by a timer whose callback runs off the UI thread and hands label updates to the
 * dispatcher. The start time is read once from the shared conference resource, and ticks do
 * nothing until it is set. Clicking the canvas slides the time panel in or out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELRELOR.BO;
using TELRELOR.Interface;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlMeetingTime.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMeetingTime : BaseUserControl
    {
        /// <summary>
        /// Both fields start at the DateTime default, so defaultTime marks a start time that is not
        /// yet known.
        /// </summary>
        DateTime startTime,defaultTime;
        private System.Timers.Timer Timer;

        public UserControlMeetingTime()
        {
            this.InitializeComponent();
            //定时器
            Timer = new System.Timers.Timer();
            Timer.Interval = 1000;
            Timer.Elapsed += new System.Timers.ElapsedEventHandler(Time_Elapsed);
            Timer.Start();
        }

        private void BaseUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            //窗口关闭停止定时器
            if (Timer != null)
            {
                Timer.Stop();
            }
        }

        private void Time_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The start time is latched on the first tick where the conference time is not the
            // default, and is then kept.
            if (startTime == defaultTime) {
                if (Resource.Conference.ConferenceStartTime == startTime)
                {
                    return;
                }
                startTime = Resource.Conference.ConferenceStartTime;
            }
            // Elapsed fires on a thread-pool thread, so the labels must be set through the
            // dispatcher.
            this.Dispatcher.Invoke(new Action(()=>{
                labelNowTime.Content = DateTime.Now.ToString("HH:mm:ss");
                int h, m, s;
                int t = (int)(DateTime.Now - startTime).TotalSeconds;
                // For example, t = 3725 gives m = 62 and s = 5, then h = 1 and m = 2, shown as
                // 01:02:05.
                m = t / 60;
                s = t % 60;
                h = m / 60;
                m = m % 60;
                labelMeetingTime.Content = string.Format("{0}:{1}:{2}", h.ToString("00"), m.ToString("00"), s.ToString("00"));
            }));
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //显示/隐藏面板
            Point point = e.GetPosition(canvas);
            
            DoubleAnimation doubleAnimation;
            Storyboard storyboard = new Storyboard();
            // A negative top means the panel is hidden above the canvas, so it is animated down
            // into view; otherwise it slides up by 60.
            if (Canvas.GetTop(gridTime) < 0)
            {
                doubleAnimation = new DoubleAnimation(-60, 0, new Duration(TimeSpan.FromMilliseconds(300)));
            }
            else
            {
                doubleAnimation = new DoubleAnimation(0, -60, new Duration(TimeSpan.FromMilliseconds(300)));
            }
            Storyboard.SetTarget(doubleAnimation, gridTime);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Canvas.Top)"));
            storyboard.Children.Add(doubleAnimation);
            storyboard.Begin();
        }
    }
}
