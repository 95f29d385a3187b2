/*
 * Shows one live-stream card: its name, time range and a running or upcoming flag come from
 * LiveReq, and its preview pictures rotate. Setting LiveReq parses the start and end strings and
 * starts a background download of the stream's images into the preview folder. It also forwards
 * the data to the open live window when that window shows the same stream. A five-second timer,
 * alive between Loaded and Unloaded, drives gridPreview_MouseUp on the UI thread, which walks
 * listImage and swaps the two stacked preview images.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELRELOR.Interface;
using TELRELOR.Interface.ClassCyrinix;
using System.Threading.Tasks;
using System.Linq;
using System.Net;
using System.IO;
using System.Net.Cache;
using System.Windows.Media.Animation;

namespace TELRELOR.View.Live
{
    /// <summary>
    /// UserControlLiveItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlLiveItem : BaseUserControl
    {
        #region Property


        /// <summary>
        /// Bare file names of preview images saved under PreviewImagePath, in the order the last
        /// LiveReq listed them; UpdateImages replaces the list as a whole.
        /// </summary>
        private List<string> listImage = new List<string>();

        /// <summary>
        /// Position in listImage of the image shown in the lower preview; wraps to 0 after the last
        /// entry.
        /// </summary>
        private int imageIndex = 0;
        private GetLiveListRequest liveReq;

        private Timer TImageChange;
        /// <summary>
        /// File name currently displayed; while empty, the first rotation with two or more images
        /// shows the first entry without animating.
        /// </summary>
        private string imageNow;

        public GetLiveListRequest LiveReq
        {
            get { return liveReq; }
            set
            {
                liveReq = value;
                // The name is cut to 30 by BLL.GetLimitString; the time label joins the full start
                // string with only the part of liveEnd after its first space, so liveEnd must
                // contain a space for Split(' ')[1] to exist.
                labelLiveName.Content = BLL.GetLimitString(30, value.liveName);
                labelTime.Content = value.liveStart + "-" + value.liveEnd.Split(' ')[1];

                // Spaces and colons become dashes, so a start shaped like year-month-day
                // hour:minute splits into five numbers; seconds are set to 0 and any sixth part is
                // ignored.
                string str = (value.liveStart.Replace(' ', '-'));
                str = str.Replace(':', '-');
                string[] time = str.Split('-');
                DateTime st = new DateTime(
                    int.Parse(time[0]),
                    int.Parse(time[1]),
                    int.Parse(time[2]),
                    int.Parse(time[3]),
                    int.Parse(time[4]), 0);

                // Same parsing as the start time, written as one chain.
                string[] endTime = value.liveEnd.Replace(' ', '-').Replace(':', '-').Split('-');
                DateTime et = new DateTime(
                    int.Parse(endTime[0]),
                    int.Parse(endTime[1]),
                    int.Parse(endTime[2]),
                    int.Parse(endTime[3]),
                    int.Parse(endTime[4]), 0);

                // An upcoming stream shows the not-started label and a running one the living label;
                // a start exactly equal to now, or an end that has passed, hides both.
                labelLiving.Visibility = st < DateTime.Now && DateTime.Now < et ? Visibility.Visible : Visibility.Collapsed;
                labelNotStarted.Visibility = st > DateTime.Now ? Visibility.Visible : Visibility.Collapsed;
                
                // Downloading runs off the UI thread so the setter returns at once; UpdateImages
                // only swaps listImage at its end, and the timer picks up the new list on its next
                // tick.
                Task.Factory.StartNew(() =>
                    {
                        UpdateImages(value.liveImgs);
                    });

                // When the live window is open on this same stream it gets the refreshed data too;
                // a window showing another stream is left alone.
                if (IApp.IResources.Live.WinLive != null)
                {
                    if ((IApp.IResources.Live.WinLive as WindowLive).LiveReq.liveId == value.liveId)
                    {
                        (IApp.IResources.Live.WinLive as WindowLive).LiveReq = value;
                    }
                    
                }
            }
        }

        #endregion

        #region Init

        public UserControlLiveItem(GetLiveListRequest live)
        {
            InitializeComponent();

            // LiveReq is set after InitializeComponent because its setter writes to the labels.
            LiveReq = live;
            Loaded+=new RoutedEventHandler(UserControlLiveItem_Loaded);
            Unloaded+=new RoutedEventHandler(UserControlLiveItem_Unloaded);
        }

        private void UserControlLiveItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The rotation timer is created on Loaded and released on Unloaded.
            if (TImageChange != null) return;
            // System.Timers.Timer raises Elapsed on a pool thread every 5000 ms, hence the
            // Dispatcher hop in the handler.
            TImageChange = new Timer(5000);
            TImageChange.Elapsed += TImageChange_Elapsed;
            TImageChange.Start();
        }

        private void TImageChange_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Invoke blocks the timer thread until the UI thread has swapped the images; the click
            // handler is reused with null arguments, which it never reads.
            Dispatcher.Invoke(new Action(()=>
                {
                    gridPreview_MouseUp(null, null);
                }));
        }

        private void UserControlLiveItem_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping, unhooking and disposing ends rotation while the card is off screen;
            // setting null lets the next Loaded build a fresh timer.
            if (TImageChange != null)
            {
                TImageChange.Stop();
                TImageChange.Elapsed -= TImageChange_Elapsed;
                TImageChange.Dispose();
                TImageChange = null;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// 更新图片集合
        /// </summary>
        /// <param name="imgArray">新的图片地址</param>
        private void UpdateImages(string[] imgArray)
        {
            // With no image array, listImage keeps its current contents.
            if (imgArray == null) return;

            List<string> list = new List<string>();
            // Each URL's fourth slash-separated part is the file name: "/img/live/p1.jpg" splits
            // to "", "img", "live", "p1.jpg", giving "p1.jpg". Known names are kept without
            // downloading; new ones are kept only if the download returned a name, so failed
            // images drop out.
            foreach (string url in imgArray)
            {
                string path = url.Split('/')[3];
                if (!listImage.Contains(path))
                {
                    string str = GetImgFromWeb(url);
                    if (str != null) list.Add(path);

                }
                else
                    list.Add(path);
            }

            // The new list also drops names no longer in imgArray, and its order follows imgArray.
            listImage = list;
        }

        /// <summary>
        /// 从网络载入图片
        /// </summary>
        /// <param name="site">图片网址</param>
        /// <returns>图片名称</returns>
        private string GetImgFromWeb(string site)
        {
            try
            {
                // Same fourth-segment file name as UpdateImages; the site path is appended to a
                // fixed host.
                string path = site.Split('/')[3];
                string s = "http://www.liveimages.example" + site;

                WebRequest HttpWReq = WebRequest.Create(s);
                using (WebResponse HttpWResp = HttpWReq.GetResponse())
                using (Stream stream = HttpWResp.GetResponseStream())
                using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(stream))
                {
                    // An existing file of that name is not overwritten, though the image is still
                    // downloaded and decoded.
                    if (!File.Exists(IApp.IResources.Live.PreviewImagePath + path))
                        image.Save(IApp.IResources.Live.PreviewImagePath + path);
                }

                return path;
            }
            catch 
            {
                // Any failure in request, decoding or saving yields null, which UpdateImages
                // treats as an image to leave out.
                return null;
            }
            
        }

        public override void FillLanguageToObject(ILanguage Language)
        {

        }

        #endregion

        #region Event

        private void Ellipse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens or refreshes the single live window for this card's stream.
            WindowLive.ShowWindowLive(liveReq);
        }

        private void gridPreview_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // With no images both layers show the bundled placeholder and are sized to fill the
            // frame.
            if (listImage.Count == 0)  //当图片集合为空的时候设置为默认图片
            {
                Image imageDown = imagePreviewDown;
                Image imageUp = imagePreviewUp;

                ImageSource tempImageSource;
                ImageSource imageSource = tempImageSource = new BitmapImage(new Uri("pack://Siteoforigin:,,,/Skin/TELRELORImage/Live/liveitemback.png"));
                ImageSource imageSource2 = tempImageSource;
                ImageSource imageSource3 = imageSource2;

                imageUp.Source = (imageDown.Source = imageSource3);

                ImageSizeAdjust(imagePreviewUp);
                ImageSizeAdjust(imagePreviewDown);
                return;
            }
            else if (listImage.Count == 1)  //只有一张的时候设置正常
            {
                // A single image goes on both layers with no animation, and the index and current
                // name point at it.
                imagePreviewDown.Source = new BitmapImage(new Uri((IApp.IResources.Live.PreviewImagePath) + listImage.First()));
                imagePreviewUp.Source = new BitmapImage(new Uri((IApp.IResources.Live.PreviewImagePath) + listImage.First()));

                imageNow = listImage.First();
                imageIndex = 0;
                return;
            }
            else                        //多余一张的时候自动轮播
            {
                // The first tick with several images shows the first one on both layers and counts
                // from index 0.
                if (string.IsNullOrEmpty(imageNow))
                {
                    imagePreviewDown.Source = new BitmapImage(new Uri((IApp.IResources.Live.PreviewImagePath) + listImage.First()));
                    imagePreviewUp.Source = new BitmapImage(new Uri((IApp.IResources.Live.PreviewImagePath) + listImage.First()));

                    imageNow = listImage.First();
                    imageIndex = 0;
                }
                else
                {
                    // The upper layer gets the image shown so far at full opacity and the lower
                    // layer the next one; with 3 images and imageIndex 2, the next index wraps to
                    // 0.
                    imagePreviewUp.Source = new BitmapImage(new Uri((IApp.IResources.Live.PreviewImagePath) + imageNow));
                    imagePreviewUp.Opacity = 1;

                    imageIndex = imageIndex < (listImage.Count() - 1) ? imageIndex + 1 : 0;
                    imagePreviewDown.Source = new BitmapImage(new Uri((IApp.IResources.Live.PreviewImagePath) + listImage[imageIndex]));

                    imageNow = listImage[imageIndex];
                    ImageSizeAdjust(imagePreviewUp);
                    ImageSizeAdjust(imagePreviewDown);

                    // PreviewChange is looked up in the control's resources and started only if
                    // found, with the old image above the new one.
                    Storyboard sb = this.FindResource("PreviewChange") as Storyboard;
                    if (sb != null) sb.Begin(this);
                }

            }
            ;

        }

        private void ImageSizeAdjust(Image img)
        {
            // Scales the image to cover gridPreview while keeping its aspect ratio: a 400x200
            // image (ratio 2) in a 300x300 grid (ratio 1) takes the else branch and becomes
            // 600x300, overflowing in width; a 200x400 image becomes 300x600. This needs a Source
            // and a laid-out grid, since ActualWidth and ActualHeight are 0 before layout.
            double imgRate = img.Source.Width / img.Source.Height;
            double frameRate = gridPreview.ActualWidth / gridPreview.ActualHeight;
            if (imgRate < frameRate)
            {
                img.Height = img.Source.Height * gridPreview.ActualWidth / img.Source.Width;
                img.Width = gridPreview.ActualWidth;
            }
            else
            {
                img.Width = img.Source.Width * gridPreview.ActualHeight / img.Source.Height;
                img.Height = gridPreview.ActualHeight;
            }
        }
        #endregion


    }

}
