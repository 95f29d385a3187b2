/*
 * Shows the current clock time and the elapsed meeting time, refreshed once a second by a timer
 * that the constructor starts. Each tick captures the conference start time once it is set, then
 * updates both labels through the dispatcher. Unloading stops the ticks. Clicking the canvas
 * slides the time panel in or out.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELRELOR.Interface;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlMeetingTime.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMeetingTime : BaseUserControl
    {
        public UserControlMeetingTime()
        {
            InitializeComponent();
            Timer = new System.Timers.Timer();
            Timer.Interval = 1000d;
            // Elapsed is raised on a thread-pool thread, so Time_Elapsed has to send its label
            // updates through the dispatcher.
            Timer.Elapsed += new ElapsedEventHandler(Time_Elapsed);
            Timer.Start();
        }
        /// <summary>
        /// Both fields start as default(DateTime). startTime equals defaultTime until the
        /// conference reports a start time, and after that it is not read again.
        /// </summary>
        DateTime startTime;
        DateTime defaultTime;

        System.Timers.Timer Timer;
        void BaseUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Timer != null)
                Timer.Stop();
        }

        void Time_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (startTime == defaultTime)
            {
                // While the conference start time is still the default, the tick returns without
                // touching either label.
                if (IApp.IResources.Conference.ConferenceStartTime == startTime)
                    return;
                startTime = IApp.IResources.Conference.ConferenceStartTime;
            }
            this.Dispatcher.Invoke(new Action(() => { 
                labelNowTime.Content = DateTime.Now.ToString("HH:mm:ss");
                int hour, min, sec;

                // Example: 3725 elapsed seconds give min 62 and sec 5, then hour 1 and min 2,
                // shown as 01:02:05. Hours are not wrapped at 24.
                TimeSpan ts = DateTime.Now - startTime;
                sec = (int)ts.TotalSeconds;

                min = sec / 60;
                sec %= 60;

                hour = min / 60;
                min %= 60;

                labelMeetingTime.Content = string.Format("{0}:{1}:{2}", hour.ToString("00"), min.ToString("00"), sec.ToString("00"));
            }));
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(canvas);
            DoubleAnimation animation;
            Storyboard sb = new Storyboard();
            // The panel rests at Top -45 when hidden and at 0 when shown. Canvas.GetTop returns
            // NaN when Top was never set, which fails this test, so the panel animates from 0 to
            // -45.
            if (Canvas.GetTop(gridTime) < 0)
                animation = new DoubleAnimation(
                    (double)-45,
                    (double)0,
                    new Duration(TimeSpan.FromMilliseconds(300))
                    );
            else
                animation = new DoubleAnimation(
                    (double)0,
                    (double)-45,
                    new Duration(TimeSpan.FromMilliseconds(300))
                    );
            Storyboard.SetTarget(animation, gridTime);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(Canvas.Top)"));
            sb.Children.Add(animation);
            sb.Begin();
        }
        public override void FillLanguageToObject(ILanguage Language)
        {
        }
    }
}
