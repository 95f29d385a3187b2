/*
 * Fills the contacts panel from the portal service: the user's own room entries go in one stack
 * panel, contacts in another, and search hits in a third, with an optional external-contact entry.
 * Each load calls the portal off the UI thread, then uses Dispatcher.Invoke to rebuild its panel,
 * update the shared User lists and refresh the combined count label. A 10-second timer repeats
 * both loads while the last subscribing state received is 2. A non-empty search stops the timer,
 * and an empty query restores the normal list and restarts it. The static ucListContacts reference
 * is set while the control is loaded and cleared on unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Threading;
using ServiceAccess;
using ServiceAccess.VidyoPortalUser;
using static TELRELOR.BO.Resource;
using TELRELOR.Handler;
using TELRELOR.View.Main;
using TELRELOR.ViewModel;
using System.Windows.Threading;
using TELRELOR.View.UserControls;
using Tools;
using TELRELOR.BO;
using System.Web;
using System.Runtime.InteropServices;
using TELRELOR.Interface;
using VidyoPortalUser = ServiceAccess.VidyoPortalUser;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlListContacts.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlListContacts : BaseUserControl
    {
        #region 属性
        /// <summary>
        /// Refers to the loaded instance between Loaded and Unloaded and is null otherwise, so
        /// outside code can reach this control.
        /// </summary>
        public static UserControlListContacts ucListContacts;

        /// <summary>
        /// Holds the last room and contact lists; each load merges both into
        /// User.MyContactsAndMyRooms, so the list that was not just reloaded keeps its previous
        /// value.
        /// </summary>
        private List<VidyoPortalUser.Entity> myRoomEntitys = new List<Entity>();
        private List<VidyoPortalUser.Entity> contactEntitys = new List<Entity>();

        /// <summary>
        /// Captured once at construction from User.EntityId and used as the key for the room
        /// lookup.
        /// </summary>
        private readonly string loginUserEntityID;
        private string searchKey;
        private System.Timers.Timer clupdateTimer;
        /// <summary>
        /// Last subscribing state reported through VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING; timer ticks
        /// reload only while it equals 2, which is also its starting value, so refreshes run until
        /// another state arrives.
        /// </summary>
        private uint sint = 2;

        private static object lockObj = new object();
        private static object searchObj = new object();

        #endregion

        public UserControlListContacts()
        {
            InitializeComponent();

            loginUserEntityID = User.EntityId;
        }
        #region 事件、notify、函数 、重写、属性、查询
        /// <summary>
        /// 页面初始化
        /// </summary>
        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ucListContacts = this;
            // The portal calls run off the UI thread: rooms load first, then contacts, then the
            // timer starts, and CheckUpdate is marshalled back onto the UI thread.
            Task.Factory.StartNew(() =>
            {
                loadMyRoom();
                loadMyContacts();
                SetUpdateTimerState(true);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ConfigViewModel.CheckUpdate(true);
                }));
            });
        }

        private void BaseUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the reference and stopping the timer ends periodic reloads once the control
            // is unloaded.
            ucListContacts = null;
            SetUpdateTimerState(false);
        }

        /// <summary>
        /// 加载我的房间
        /// </summary>
        public void loadMyRoom()
        {
            try
            {
                string loginUserEntityId = loginUserEntityID;
                VidyoPortalUserService portal = VidyoPortalUserServiceWithAuthentication.VPUS;
                if (portal == null) return;
                // Looks up entities by the logged-in user's entity ID; a null or empty result
                // leaves the current room panel unchanged.
                SearchByEntityIDResponse seByEntityId = portal.searchByEntityID(new SearchByEntityIDRequest() { entityID = loginUserEntityId });
                if (seByEntityId.Entity != null && seByEntityId.Entity.Count() > 0)
                {
                    LoadMyRoomView(seByEntityId.Entity);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a failed refresh leaves the previous lists and
                // panels in place.
                Log4Net.Error("get rooms entity:" + ex.Message);
            }
        }

        /// <summary>
        /// 加载我的房间页面
        /// </summary>
        private void LoadMyRoomView(VidyoPortalUser.Entity[] entitys)
        {
            // Invoke blocks the calling background thread until the UI rebuild finishes.
            this.Dispatcher.Invoke(new Action(() =>
            {
                User.MyRooms = entitys;
                stackPanelMyRoom.Children.Clear();
                foreach (Entity item in entitys)
                {
                    // Only USER-type entities get a panel item, but myRoomEntitys below keeps
                    // every returned entity.
                    if (item.EntityType == EntityType.USER)
                    {
                        UserControlUserItem uc = new UserControlUserItem()
                        {
                            ItemType_Status = UserControlUserItem.ItemTypeStatus.MyselfUser,
                            User = item,
                            Isadd = false
                        };
                        stackPanelMyRoom.Children.Add(uc);
                    }
                }
                myRoomEntitys = entitys.ToList();
                List<Entity> lstEntity = new List<Entity>();
                lstEntity.AddRange(myRoomEntitys);
                lstEntity.AddRange(contactEntitys);
                User.MyContactsAndMyRooms = lstEntity.ToArray();

                // roomCount here holds the contact panel's item count, so the label shows room
                // items plus contact items, e.g. 1 room item and 5 contact items gives 6.
                int roomCount = stackPanelMyContacts.Children.Count;
                LabelMyFriendCount.Content = stackPanelMyRoom.Children.Count + roomCount;
            }));
        }
        /// <summary>
        /// 加载我的联系人
        /// </summary>
        public void loadMyContacts()
        {
            try
            {
                VidyoPortalUserService portal = VidyoPortalUserServiceWithAuthentication.VPUS;
                if (portal == null) return;

                // Asks the portal for at most 200 USER-type contacts.
                SearchMyContactsResponse searchResponse = portal.searchMyContacts(new SearchMyContactsRequest()
                {
                    Filter = new VidyoPortalUser.Filter()
                    {
                        EntityTypeSpecified = true,
                        EntityType = VidyoPortalUser.EntityType.USER,
                        limitSpecified = true,
                        limit = 200
                    }
                });
                if (searchResponse != null)
                {
                    // A null Entity array is passed through, and LoadMyContactsView clears the
                    // panel and stops in that case.
                    LoadMyContactsView(searchResponse.Entity);
                }
            }
            catch (Exception ex)
            {
                Log4Net.Error("get contacts entity:" + ex.Message);
            }
        }

        /// <summary>
        /// 加载我的联系人页面
        /// </summary>
        public void LoadMyContactsView(VidyoPortalUser.Entity[] entitys)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // User.MyContacts is set before the null check, so a null response clears it too;
                // on that path the combined list and count label are not updated.
                User.MyContacts = entitys;

                stackPanelMyContacts.Children.Clear();
                if (entitys == null)
                {
                    return;
                }
                //排序,在线，离线交替显示
                entitys = entitys.OrderByDescending(x => x.MemberStatus == MemberStatus.ACTIVE)
                                   .ThenBy(s => s.MemberStatus == MemberStatus.PENDING).ToArray();
                // The sort above puts ACTIVE entries first and PENDING entries last, since false
                // orders before true, e.g. [PENDING, other, ACTIVE] becomes [ACTIVE, other,
                // PENDING].
                foreach (Entity item in entitys)
                {
                    // Entries owned by the logged-in user get no panel item but are still stored
                    // in contactEntitys.
                    if (item.ownerID != User.EntityId)
                    {
                        //用户
                        UserControlUserItem uc = new UserControlUserItem()
                        {
                            User = item,
                            Isadd = false
                        };
                        stackPanelMyContacts.Children.Add(uc);
                    }
                }
                contactEntitys = entitys.ToList();
                List<Entity> lstEntity = new List<Entity>();
                lstEntity.AddRange(myRoomEntitys);
                lstEntity.AddRange(contactEntitys);
                User.MyContactsAndMyRooms = lstEntity.ToArray();

                int roomCount = stackPanelMyRoom.Children.Count;
                LabelMyFriendCount.Content = stackPanelMyContacts.Children.Count + roomCount;
            }));
        }

        /// <summary>
        /// The names the PIN and contact windows ask for through Interaction.
        /// </summary>
        public void LoadMyselfRoomList(string param) => loadMyRoom();

        /// <summary>
        /// Reruns the blocking contact load on the calling thread, which then waits on the
        /// dispatcher for the panel rebuild.
        /// </summary>
        public void LoadContactsList(string param) => loadMyContacts();

        /// <summary>
        /// 更新时钟运行状态
        /// </summary>
        public void SetUpdateTimerState(bool start)
        {
            if (start)
            {
                // Any existing timer is stopped and dropped before a new one is made, so repeated
                // starts do not leave two timers firing.
                if (clupdateTimer != null)
                {
                    clupdateTimer.Stop();
                    clupdateTimer = null;
                }
                clupdateTimer = new System.Timers.Timer();
                clupdateTimer.Interval = 1000 * 10;
                // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the
                // loads marshal their UI work through the dispatcher.
                clupdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(ClupdateTimer_Elapsed);
                clupdateTimer.Start();
            }
            else
            {
                if (null != clupdateTimer)
                    clupdateTimer.Stop();
                clupdateTimer = null;
            }
        }
        /// <summary>
        /// 更新时钟
        /// </summary>
        private void ClupdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Each tick starts a new task, even if the loads from the previous tick are still
            // running.
            if (sint == 2)
            {
                Task.Factory.StartNew(() =>
                {
                    loadMyRoom();
                    loadMyContacts();
                });
            }
        }
        #endregion

        #region 搜索联系人

        public void SearchContacts(string query)
        {
            // An empty query ends search mode: it hides the alert and result panels, shows the
            // normal list, reloads it on the calling thread and restarts the timer.
            if (string.IsNullOrEmpty(query))
            {
                stackPanelAlert.Visibility = Visibility.Collapsed;
                stackPanelSearch.Visibility = Visibility.Collapsed;
                stackPanelContacts.Visibility = Visibility.Visible;
                loadMyRoom();
                loadMyContacts();
                SetUpdateTimerState(true);
                return;
            }
            try
            {
                // The timer is stopped first so that periodic reloads do not replace the list
                // during a search.
                SetUpdateTimerState(false);
                // searchKey is kept for the external-contact entry built in LoadSearchContactView.
                searchKey = query;
                VidyoPortalUserService portal = VidyoPortalUserServiceWithAuthentication.VPUS;
                if (portal == null) return;
                ServiceAccess.VidyoPortalUser.SearchResponse response = portal.search(new ServiceAccess.VidyoPortalUser.SearchRequest()
                {
                    Filter = new VidyoPortalUser.Filter()
                    {
                        query = query,
                        startSpecified = true,
                        EntityTypeSpecified = true,
                        EntityType = VidyoPortalUser.EntityType.USER,
                        limitSpecified = true,
                        limit = 200
                    }
                });
                // searchObj serializes the UI rebuild between concurrent searches; the portal call
                // itself runs outside the lock.
                lock (searchObj)
                {
                    LoadSearchContactView(response.Entity);
                }
            }
            catch (Exception ex)
            {
                Log4Net.Error("search contacts entity", ex);
            }
        }

        private void LoadSearchContactView(VidyoPortalUser.Entity[] entitys)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                stackPanelContacts.Visibility = Visibility.Collapsed;
                // With no hits, the no-result label is shown, and the search panel becomes visible
                // only when external contacts are not enabled.
                if (entitys == null || entitys.Count() <= 0)
                {
                    stackPanelSearch.Visibility = Constant.isUnsealExternalContact ? Visibility.Collapsed : Visibility.Visible;
                    labelNoSearchResult.Visibility = Visibility.Visible;
                    stackPanelSearchContacts.Children.Clear();
                }
                else
                {
                    stackPanelSearch.Visibility = Visibility.Visible;
                    labelNoSearchResult.Visibility = Visibility.Collapsed;
                    // The results panel is cleared before the new hits are added.
                    stackPanelSearchContacts.Children.Clear();
                    // Uses the same ordering as the contact list: ACTIVE first, PENDING last.
                    entitys = entitys.OrderByDescending(x => x.MemberStatus == MemberStatus.ACTIVE)
                                   .ThenBy(s => s.MemberStatus == MemberStatus.PENDING).ToArray();
                    foreach (var item in entitys)
                    {
                        // Isadd is true for search hits and false for room, contact and external
                        // entries.
                        UserControlUserItem uc = new UserControlUserItem()
                        {
                            User = item,
                            Isadd = true
                        };
                        stackPanelSearchContacts.Children.Add(uc);
                    }
                }

                // When Constant.isUnsealExternalContact is set, one placeholder entity is shown
                // whether or not the search found anything, with the search text as its display
                // name and EXTERNAL as its status.
                if (Constant.isUnsealExternalContact)
                {
                    stackPanelAlert.Visibility = Visibility.Visible;
                    stackPanelAlertContacts.Children.Clear();
                    UserControlUserItem ucAlert = new UserControlUserItem()
                    {
                        Isadd = false,
                        User = new Entity()
                        {
                            displayName = searchKey,
                            MemberStatus = MemberStatus.EXTERNAL
                        }
                    };

                    stackPanelAlertContacts.Children.Add(ucAlert);
                }
                else
                {
                    stackPanelAlert.Visibility = Visibility.Collapsed;
                }

            }));
        }
        #endregion

        public void VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(IntPtr ptr)
        {
            // Reads a uint from the native pointer, and that value gates the reloads in
            // ClupdateTimer_Elapsed.
            sint = (uint)Marshal.PtrToStructure(ptr, typeof(uint));
            Log4Net.Info("subscribing state : " + sint);
        }
    }
}
