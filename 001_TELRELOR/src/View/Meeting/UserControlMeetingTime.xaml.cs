/*
 * Shows the current clock and the elapsed meeting time, refreshed by a one-second timer, and
 * slides the time panel in or out when the canvas is clicked. The timer stops when the control
 * unloads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Timers;
using TELRELOR.Interface.IApp;


namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlMeetingTime.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMeetingTime : UserControl
    {
        private DateTime startTime;
        /// <summary>
        /// Never assigned, so it holds DateTime's default value and marks startTime as not yet
        /// known.
        /// </summary>
        readonly private DateTime defaultTime;
        System.Timers.Timer Timer;
        public UserControlMeetingTime()
        {
            InitializeComponent();
            Timer = new System.Timers.Timer();
            Timer.Interval = 1000;
            Timer.Elapsed += Time_Elapsed;
            Timer.Start();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Timer != null) 
            { 
                Timer.Stop(); 
            }
        }
        private void Time_Elapsed(object sender, ElapsedEventArgs e)
        {
           
            // Until the conference start time differs from the default, ticks return without
            // updating the labels; once the start time is set, it is captured and kept.
            if (startTime == defaultTime)
            {
                if (IResources.Conference.ConferenceStartTime == startTime)
                { 
                    return; 
                }
                startTime = IResources.Conference.ConferenceStartTime;
            }
            // The timer fires on a thread-pool thread, so the label updates are marshalled to the
            // UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                labelNowTime.Content = DateTime.Now.ToString("HH:mm:ss");

                string hour, minute, second;
                // E.g. 3725 seconds gives 01:02:05; hours are not wrapped, so 100 hours prints as
                // 100.
                int time = (int)(DateTime.Now - startTime).TotalSeconds;
                minute = (time / 60 % 60).ToString("00");
                second = (time % 60).ToString("00");
                hour = ((time / 60) / 60).ToString("00");
                labelMeetingTime.Content = hour + ":" + minute + ":" + second;
            }));
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(canvas);
            Storyboard storyboard = new Storyboard();
            DoubleAnimation doubleAnimation;
            // A negative top means the panel is slid up out of view, so it animates down to 0;
            // otherwise it animates up to -45, both over 150 ms.
            if (Canvas.GetTop(gridTime) < 0)
            {
                doubleAnimation = new DoubleAnimation(-45, 0, new Duration(TimeSpan.FromMilliseconds(150)));
            }
            else
            {
                doubleAnimation = new DoubleAnimation(0, -45, new Duration(TimeSpan.FromMilliseconds(150)));
            }
            Storyboard.SetTarget(doubleAnimation, gridTime);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Canvas.Top)"));
            storyboard.Children.Add(doubleAnimation);
            storyboard.Begin();
        }
    }
}
