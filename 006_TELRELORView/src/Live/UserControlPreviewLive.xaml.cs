/*
 * Lists the live-stream cards in a wrap panel and keeps them in step, keyed by liveId, with each
 * new array of requests assigned to LiveRequest. The most recently constructed instance is exposed
 * through a static field that Unloaded clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;
using TELRELOR.Interface.ClassCyrinix;

namespace TELRELOR.View.Live
{
    /// <summary>
    /// UserControlPreviewLive.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlPreviewLive : BaseUserControl
    {

        #region Property

        public static UserControlPreviewLive ucPreviewLive;

        /// <summary>
        /// Maps each liveId to its card, alongside the same cards held in wrapPanel's children.
        /// </summary>
        private Dictionary<string, UserControlLiveItem> liveDic;

        public GetLiveListRequest[] LiveRequest
        {
            set
            {
                // An empty array shows the no-live label; when cards exist, the else branch then
                // removes them all.
                labelNoLive.Visibility = value.Count() == 0 ? Visibility.Visible : Visibility.Collapsed;
                // First fill: every request becomes a card. A repeated liveId in the array makes
                // Dictionary.Add throw.
                if (liveDic.Count == 0)
                {
                    foreach (GetLiveListRequest req in value)
                    {
                        UserControlLiveItem liveItem = new UserControlLiveItem(req);
                        liveDic.Add(req.liveId, liveItem);
                        wrapPanel.Children.Add(liveItem);
                    }
                }
                else
                {
                    Dictionary<string, GetLiveListRequest> requestDic = new Dictionary<string, GetLiveListRequest>();
                    foreach (GetLiveListRequest req in value)
                    {
                        requestDic.Add(req.liveId, req);
                    }
                    // Children are copied to an array first so wrapPanel can be changed inside the
                    // loop; every child must be a UserControlLiveItem for the copy to succeed.
                    UserControlLiveItem[] liveItems=new UserControlLiveItem[wrapPanel.Children.Count];
                    wrapPanel.Children.CopyTo(liveItems, 0);
                    foreach (UserControlLiveItem liveItem in liveItems)
                    {
                        if (!requestDic.ContainsKey(liveItem.LiveReq.liveId))
                        {
                            wrapPanel.Children.Remove(liveItem);
                            liveDic.Remove(liveItem.LiveReq.liveId);
                        }
                    }
                    // Surviving cards get the new data through their LiveReq setter, which
                    // refreshes labels and images; unknown ids become new cards appended at the
                    // end.
                    foreach (GetLiveListRequest liveReq in value)
                    {
                        if (liveDic.ContainsKey(liveReq.liveId))
                            liveDic[liveReq.liveId].LiveReq = liveReq;
                        else
                        {
                            UserControlLiveItem liveItem = new UserControlLiveItem(liveReq);
                            wrapPanel.Children.Add(liveItem);
                            liveDic.Add(liveReq.liveId, liveItem);
                        }
                    }
                }
                

            }
        }
        #endregion

        #region Init

        public UserControlPreviewLive()
        {
            InitializeComponent();
            liveDic = new Dictionary<string, UserControlLiveItem>();
            ucPreviewLive = this;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ucPreviewLive = null;
        }
        #endregion


        #region Event

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Interaction("OpenLiveStoryboard", false);
        }
        #endregion

        #region Method

        public override void FillLanguageToObject(ILanguage Language)
        {

        }

        #endregion

    }
}
