/*
 * Fades a window in while the mouse is over it and out after it leaves, by animating its Opacity.
 * The mouse and Loaded handlers only set NeedKeepShowing. Its setter raises NeedKeepShowChange
 * when the flag really changes, then queues the matching animation on the dispatcher. Subclasses
 * set the protected timing fields, which are read as seconds and are zero until set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELRELOR.Interface;

namespace TELRELOR.View.Meeting
{
    public abstract class BaseDisappearWindow:BaseWindow
    {
        public delegate void delegateNKSChange(object sender, EventArgs e);
        /// <summary>
        /// 需要保持显示的状态发生改变时，触发此事件
        /// </summary>
        public event delegateNKSChange NeedKeepShowChange;

        DoubleAnimation OpercityAnimation;
        DoubleAnimationUsingKeyFrames OpercityAnimationUsingKeyFrames;
        DoubleKeyFrameCollection keyFrames;

        /// <summary>
        /// 需要保持显示的标志
        /// </summary>
        protected bool needKeepShowing=false;
        /// <summary>
        /// 显示动作耗费的时间
        /// </summary>
        protected double showTimeSpan = 0;
        /// <summary>
        /// 隐藏动作延迟的时间
        /// </summary>
        protected double hideDelayTimeSpan = 0;
        /// <summary>
        /// 隐藏动作耗费的时间
        /// </summary>
        protected double hideTimeSpan = 0;

        public BaseDisappearWindow()
        {
            this.MouseEnter += new MouseEventHandler(BaseWindow_MouseEnter);
            this.MouseLeave += new MouseEventHandler(BaseWindow_MouseLeave);
            this.Loaded += new RoutedEventHandler(BaseDisappearWindow_Loaded);
        }

        /// <summary>
        /// Starting with false runs the hide path once, so a freshly loaded window begins fading
        /// out straight away.
        /// </summary>
        private void BaseDisappearWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.NeedKeepShowing = false;
        }

        protected bool NeedKeepShowing
        {
            get { return needKeepShowing; }
            set
            {
                // The event fires only on an actual change and passes the new flag value as its
                // sender argument, but the animation below is queued on every assignment.
                if (NeedKeepShowChange!= null)
                {
                    if(value!=needKeepShowing) NeedKeepShowChange(value,new EventArgs());
                }
                needKeepShowing = value;

                // BeginInvoke only queues the work, so Opacity is read when the dispatcher runs
                // it, not when the flag is set.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (value)
                    {
                        // Fade-in time scales with the opacity still missing: at Opacity 0.4 and
                        // showTimeSpan 2 it lasts 1.2 seconds.
                        double timespan = (1 - this.Opacity) * showTimeSpan;
                        OpercityAnimation = new DoubleAnimation(this.Opacity, 1, new Duration(TimeSpan.FromSeconds(timespan)));
                        this.BeginAnimation(BaseWindow.OpacityProperty,OpercityAnimation);
                    }
                    else
                    {
                        // With no delay and no hide time, the window drops to zero in a fixed 0.05
                        // seconds.
                        if (hideTimeSpan == 0 && hideDelayTimeSpan == 0)
                        {
                            OpercityAnimation = new DoubleAnimation(this.Opacity, 0, new Duration(TimeSpan.FromSeconds(0.05)));
                            this.BeginAnimation(BaseWindow.OpacityProperty, OpercityAnimation);
                        }
                        else
                        {
                            OpercityAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
                            keyFrames = OpercityAnimationUsingKeyFrames.KeyFrames;

                            // The keyframes first finish any fade-in, hold at 1 for the delay,
                            // then fade to 0. From Opacity 0.5 with show 1, delay 3 and hide 2,
                            // they are 0.5 at 0s, 1 at 0.5s, 1 at 3.5s and 0 at 5.5s. With
                            // hideTimeSpan zero no frame reaches 0, so opacity ends at 1.
                            double timespan = (1 - this.Opacity) * showTimeSpan;
                            keyFrames.Add(new LinearDoubleKeyFrame(this.Opacity, TimeSpan.FromSeconds(0)));
                            if (timespan != 0)
                            {
                                keyFrames.Add(new LinearDoubleKeyFrame(1, TimeSpan.FromSeconds(timespan)));
                            }
                            if (hideDelayTimeSpan > 0) keyFrames.Add(new LinearDoubleKeyFrame(1, TimeSpan.FromSeconds(timespan + hideDelayTimeSpan)));
                            if (hideTimeSpan > 0) keyFrames.Add(new LinearDoubleKeyFrame(0, TimeSpan.FromSeconds(timespan + hideDelayTimeSpan + hideTimeSpan)));

                            this.BeginAnimation(OpacityProperty, OpercityAnimationUsingKeyFrames);
                        }
                    }
                }));
            }
        }
        private void BaseWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            this.NeedKeepShowing = true;
        }

        private void BaseWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            this.NeedKeepShowing = false;
        }
    }
}
