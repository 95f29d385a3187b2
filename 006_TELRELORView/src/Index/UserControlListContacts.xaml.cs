/*
 * Shows the signed-in user's own entries in stackPanelMyRoom and their portal contacts in
 * stackPanelMyContacts, fetched from the Vidyo portal user service and kept current by a 10-second
 * timer. Setting LoadListRun to true loads both lists once and starts the timer. Each tick queries
 * both lists again, refreshes items already on screen whose PIN or status changed, and reorders
 * contacts by ItemType_Status. The Mylist and Otherlist setters merge the two result sets into
 * IApp.IResources.User.MyContactsAndMyRooms. A search replaces the contact panel with results and
 * hides the room panel until CloseUserSearch reloads both, and network loss is logged only when it
 * repeats on consecutive ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TELRELOR.Interface;
using TELRELOR.Tool;
using System.Timers;
using System.Runtime.InteropServices;
using ServiceAccessSample;
using VidyoPortalUserService = ServiceAccessSample.VidyoPortalUser;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlListContacts.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlListContacts : BaseUserControl
    {
        /// <summary>
        /// Configured but left stopped in the constructor. Elapsed fires on a thread-pool thread,
        /// which is why every UI change made from a tick goes through the Dispatcher.
        /// </summary>
        private System.Timers.Timer timerForList;
        int[] countStyleStatus;
        bool loadListRun;
        /// <summary>
        /// Results of the previous loss checks; the NetLost and VidyoClientNetLost setters compare
        /// new values against these to detect a repeated loss.
        /// </summary>
        private bool netLost=false;
        private bool vidyoClientNetLost=false;
        /// <summary>
        /// Set by the client subscription event and read by the next timer tick.
        /// </summary>
        private bool SUBSCRIBING_LOST = false;
        /// <summary>
        /// Static handle to the most recently loaded instance, set back to null on Unloaded.
        /// </summary>
        public static UserControlListContacts ucListContacts=null;
        /// <summary>
        /// Last own-entity result and last contact result, kept so that either setter can rebuild
        /// the merged list.
        /// </summary>
        VidyoPortalUserService.Entity[] mylist;
        VidyoPortalUserService.Entity[] otherlist;

        public UserControlListContacts()
        {
            InitializeComponent();
            countStyleStatus = new int[5];
            // Nothing starts the timer here; polling begins only when LoadListRun or
            // TimerForListStart is set to true.
            timerForList = new System.Timers.Timer();
            timerForList.Interval = 10000;
            timerForList.Elapsed += new System.Timers.ElapsedEventHandler(timerForList_Elapsed);
        }

        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ucListContacts = this;
        }

        private void BaseUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ucListContacts = null;
            // Once the timer is stopped and nulled, TimerForListStart does nothing until setting
            // LoadListRun to true creates a new timer.
            if (timerForList != null)
            {
                timerForList.Stop();
                timerForList = null;
            }
        }

        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        /// <summary>
        /// Starts or stops polling without reloading anything, and has no effect once Unloaded has
        /// discarded the timer.
        /// </summary>
        public bool TimerForListStart
        {
            set
            {
                if (timerForList != null)
                {
                    if (value)
                        timerForList.Start();
                    else
                        timerForList.Stop();
                }
            }
        }

        /// <summary>
        /// Logs only when true arrives while the stored flag is already true, so a single failed
        /// tick stays silent. For example, failures at 10 s and 20 s give one log entry at 20 s,
        /// then one more for each further failing tick in a row.
        /// </summary>
        public bool NetLost
        {
            set
            {
                if (value)
                {
                    if (netLost)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Tool.Log LOG = new Tool.Log();
                            LOG.SetLog(System.DateTime.Now.ToString() + "WS API判定网络丢失", Tool.LogType.ERROR);
                        }));
                    }
                }
                netLost = value;
            }
        }

        /// <summary>
        /// Same repeated-loss rule as NetLost, fed from SUBSCRIBING_LOST at the start of each timer
        /// tick.
        /// </summary>
        private bool VidyoClientNetLost
        {
            set
            {
                if (value)
                {
                    if (vidyoClientNetLost)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Tool.Log LOG = new Tool.Log();
                            LOG.SetLog(System.DateTime.Now.ToString() + "CLIENT API判定网络丢失", Tool.LogType.ERROR);
                        }));
                    }
                }
                vidyoClientNetLost = value;
            }
        }

        public void VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(IntPtr ptr)
        {
            // Reads one unsigned 32-bit value from the native pointer; 2 clears the loss flag and
            // any other value sets it.
            uint x = (uint)Marshal.PtrToStructure(ptr, typeof(uint));

            if (x == 2)
                SUBSCRIBING_LOST = false;
            else
                SUBSCRIBING_LOST = true;
        }

        /// <summary>
        /// Only true has an effect: it loads both lists at once, recreates the timer if Unloaded
        /// discarded it, and starts polling. False only stores the flag.
        /// </summary>
        public bool LoadListRun
        {
            set
            {
                loadListRun = value;
                if (value==true)
                {
                    LoadContactsList("");
                    LoadMyselfRoomList("");
                    if (timerForList == null)
                    {
                        timerForList = new System.Timers.Timer();
                        timerForList.Interval = 10000;
                        timerForList.Elapsed += new System.Timers.ElapsedEventHandler(timerForList_Elapsed);
                    }
                    timerForList.Start();
                }
            }
        }

        /// <summary>
        /// Stores the own entities and republishes the merged list with own entities first,
        /// followed by contacts if they are already loaded. Callers pass it only after a null
        /// check, because ToList throws on null.
        /// </summary>
        public VidyoPortalUserService.Entity[] Mylist
        {
            set
            {
                mylist = value;
                List<VidyoPortalUserService.Entity> allList = mylist.ToList();
                if (otherlist != null)
                    allList.AddRange(otherlist);
                IApp.IResources.User.MyContactsAndMyRooms = allList.ToArray();
            }
        }

        /// <summary>
        /// Also publishes the contacts alone to MyContacts. This merge puts contacts first, so the
        /// order of MyContactsAndMyRooms depends on which setter ran last.
        /// </summary>
        public VidyoPortalUserService.Entity[] Otherlist
        {
            set
            {
                IApp.IResources.User.MyContacts = value;
                otherlist = value;
                List<VidyoPortalUserService.Entity> allList = otherlist.ToList();
                if (mylist != null)
                    allList.AddRange(mylist);
                IApp.IResources.User.MyContactsAndMyRooms = allList.ToArray();
            }
        }

        /// <summary>
        /// Fetches the entities for the current EntityId and rebuilds the room panel. A missing
        /// client, a failed call or a null result leaves the panel as it was.
        /// </summary>
        public void LoadMyselfRoomList(object param)
        {
            VidyoPortalUserServiceWithAuthentication client = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if (client == null)
                return;

            VidyoPortalUserService.SearchByEntityIDRequest serByEidReq = new VidyoPortalUserService.SearchByEntityIDRequest();
            serByEidReq.entityID = IApp.IResources.User.EntityId;
            VidyoPortalUserService.SearchByEntityIDResponse serByEidRes = new VidyoPortalUserService.SearchByEntityIDResponse();

            try
            {
                serByEidRes = client.searchByEntityID(serByEidReq);
            }
            catch
            {
                return;
            }
            if (serByEidRes.Entity == null)
                return;
            // Chained assignment: the Mylist setter runs, and MyRooms receives the same array.
            IApp.IResources.User.MyRooms = Mylist = serByEidRes.Entity;
            // Queued asynchronously, so the count below uses whatever the contact panel holds at
            // the moment this runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                stackPanelMyRoom.Children.Clear();

                foreach (var item in serByEidRes.Entity)
                {
                    UserControlUserItem ucUser = new UserControlUserItem();
                    ucUser.ItemType_Status = UserControlUserItem.ItemTypeStatus.MyselfUser;
                    ucUser.User = item;
                    ucUser.Isadd = false;
                    // USER entries are inserted at the top and other types appended; for example,
                    // a result of room A, user U, room B is shown as U, A, B.
                    if (item.EntityType == VidyoPortalUserService.EntityType.USER)
                        stackPanelMyRoom.Children.Insert(0, ucUser);
                    else
                        stackPanelMyRoom.Children.Add(ucUser);
                }

                // The count label receives the number of contacts plus the number of own entries.
                Interaction("UpdateLabelMyFriendCount", stackPanelMyContacts.Children.Count + stackPanelMyRoom.Children.Count);
            }));
        }

        /// <summary>
        /// Queries up to 200 USER-type contacts and rebuilds the contact panel; a missing client or
        /// a failed call leaves the panel unchanged.
        /// </summary>
        public void LoadContactsList(object param)
        {
            VidyoPortalUserService.SearchMyContactsRequest req = new VidyoPortalUserService.SearchMyContactsRequest();
            req.Filter = new VidyoPortalUserService.Filter();
            req.Filter.EntityTypeSpecified = true;
            req.Filter.EntityType = VidyoPortalUserService.EntityType.USER;
            req.Filter.limitSpecified = true;
            req.Filter.limit = 200;

            VidyoPortalUserService.VidyoPortalUserService client = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if (client == null)
                return;
            VidyoPortalUserService.SearchMyContactsResponse resp;
            try
            {
                resp = client.searchMyContacts(req);
            }
            catch 
            {
                return;
            }

            // Cleared even when the response holds no entities, so an empty result empties the
            // panel.
            Dispatcher.Invoke(new Action(() =>
            {
                stackPanelMyContacts.Children.Clear();
            }));
            if (resp.Entity != null)
            {
                Otherlist = resp.Entity;
                // DispUsers adds the items through a synchronous Invoke, so the count below
                // already includes them.
                DispUsers(resp.Entity,false);
            }

            Dispatcher.Invoke(new Action(() =>
            {
                Interaction("UpdateLabelMyFriendCount", stackPanelMyContacts.Children.Count + stackPanelMyRoom.Children.Count);
            }));
        }

        /// <summary>
        /// Copies the subscription flag into the logging check, then queries own entities and
        /// contacts again and updates items already shown. The tick never adds or removes items.
        /// </summary>
        private void timerForList_Elapsed(object sender, ElapsedEventArgs e)
        {
            VidyoClientNetLost = SUBSCRIBING_LOST;

            VidyoPortalUserServiceWithAuthentication client = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if (client == null)
            {
                // Having no client counts as a network loss for this tick.
                NetLost = true;
                return;
            }

            VidyoPortalUserService.SearchByEntityIDRequest serByEidReq = new VidyoPortalUserService.SearchByEntityIDRequest();
            serByEidReq.entityID = IApp.IResources.User.EntityId;
            VidyoPortalUserService.SearchByEntityIDResponse serByEidRes = new VidyoPortalUserService.SearchByEntityIDResponse();

            try
            {
                serByEidRes = client.searchByEntityID(serByEidReq);
                // A successful own-entity query clears the loss flag. A failed one sets it and
                // skips the contact query.
                NetLost = false;
            }
            catch
            {
                NetLost = true;
                return;
            }

            VidyoPortalUserService.SearchMyContactsRequest req = new VidyoPortalUserService.SearchMyContactsRequest();
            req.Filter = new VidyoPortalUserService.Filter();
            req.Filter.EntityTypeSpecified = true;
            req.Filter.EntityType = VidyoPortalUserService.EntityType.USER;
            req.Filter.limitSpecified = true;
            req.Filter.limit = 200;

            VidyoPortalUserService.SearchMyContactsResponse SearchRes;

            try
            {
                SearchRes = MyVidyoPortalUserService.GetMyVidyoPortalUserService().searchMyContacts(req);
            }
            catch 
            {
                // A failed contact query ends the tick without touching NetLost or the UI.
                return;
            }

            Dispatcher.Invoke(new Action(() =>
            {
                if (serByEidRes.Entity != null)
                {
                    MyRoomSort(serByEidRes.Entity);
                }
                if (SearchRes.Entity != null)
                {
                    IApp.IResources.User.MyContacts= SearchRes.Entity;
                    // Refreshes changed items first, then restores the order by status.
                    UsersSort(SearchRes.Entity);
                    UsersSort();
                }
            }));
        }

        /// <summary>
        /// Adds one item per USER-type entity without clearing the panel first, so callers clear it
        /// beforehand; isAdd becomes each item's Isadd. The Invoke is synchronous, and when called
        /// from UserSearch on the UI thread it runs inline.
        /// </summary>
        private void DispUsers(VidyoPortalUserService.Entity[] users,bool isAdd)
        {
            Array.Clear(countStyleStatus, 0, countStyleStatus.Length);

            if (users != null)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    foreach (var item in users)
                    {
                        if (item.EntityType != VidyoPortalUserService.EntityType.USER)
                            continue;
                        UserControlUserItem ucUser = new UserControlUserItem();
                        ucUser.User = item;
                        ucUser.Isadd = isAdd;
                        stackPanelMyContacts.Children.Add(ucUser);
                    }
                    UsersSort();
                }));
            }
        }


        /// <summary>
        /// For each item on the contact panel, finds entries with the same entityID and replaces
        /// the item's User only when hasPIN or MemberStatus differs, so unchanged items are not
        /// reassigned.
        /// </summary>
        private void UsersSort(VidyoPortalUserService.Entity[] users)
        {
            for (int i = 0; i < stackPanelMyContacts.Children.Count; i++)
            {
                foreach (var item in users)
                {
                    if (item.entityID == (stackPanelMyContacts.Children[i] as UserControlUserItem).User.entityID)
                    {
                        if ((item.RoomMode.hasPIN != (stackPanelMyContacts.Children[i] as UserControlUserItem).User.RoomMode.hasPIN) || (item.MemberStatus != (stackPanelMyContacts.Children[i] as UserControlUserItem).User.MemberStatus))
                        {
                            (stackPanelMyContacts.Children[i] as UserControlUserItem).User = item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bubble sort by ItemType_Status in ascending order, running Count-1 passes; a swap
        /// removes the right-hand item and reinserts it at index, and equal statuses keep their
        /// order. For example, statuses 2,0,1 become 0,2,1 after the first comparison and 0,1,2
        /// after the second.
        /// </summary>
        private void UsersSort()
        {
            for (int times = 0; times < (stackPanelMyContacts.Children.Count - 1); times++)
            {
                for (int index = 0; index < (stackPanelMyContacts.Children.Count - 1); index++)
                {
                    if ((stackPanelMyContacts.Children[index] as UserControlUserItem).ItemType_Status >
                                (stackPanelMyContacts.Children[index + 1] as UserControlUserItem).ItemType_Status)
                    {
                        UserControlUserItem temp = (stackPanelMyContacts.Children[index + 1] as UserControlUserItem);

                        stackPanelMyContacts.Children.RemoveAt(index + 1);    //赋值后，将原交换位置的客户对象移除
                        stackPanelMyContacts.Children.Insert(index, temp);  //赋值后，将保存的原交换位置的客户对象，存储到i的位置
                    }
                }
            }
        }

        /// <summary>
        /// Same refresh as UsersSort with entities, applied to the room panel and comparing hasPIN
        /// and RoomStatus instead of MemberStatus.
        /// </summary>
        private void MyRoomSort(VidyoPortalUserService.Entity[] users)
        {
            for (int i = 0; i < stackPanelMyRoom.Children.Count; i++)
            {
                foreach (var item in users)
                {
                    if (item.entityID == (stackPanelMyRoom.Children[i] as UserControlUserItem).User.entityID)
                    {
                        if (((item.RoomMode.hasPIN != (stackPanelMyRoom.Children[i] as UserControlUserItem).User.RoomMode.hasPIN))
                            || (item.RoomStatus != (stackPanelMyRoom.Children[i] as UserControlUserItem).User.RoomStatus))
                        {
                            (stackPanelMyRoom.Children[i] as UserControlUserItem).User = item;
                        }
                    }
                }
            }
        }

        // Index UserSearch
        public void UserSearch(string query)
        {
            // Searches up to 200 USER-type entities matching query and shows them in the contact
            // panel with Isadd true, while hiding the room panel.
            VidyoPortalUserService.SearchResponse searchRes;
            VidyoPortalUserService.SearchRequest req = new VidyoPortalUserService.SearchRequest();
            req.Filter = new VidyoPortalUserService.Filter();
            req.Filter.startSpecified = true;
            req.Filter.EntityTypeSpecified = true;
            req.Filter.EntityType = VidyoPortalUserService.EntityType.USER;
            req.Filter.limitSpecified = true;
            req.Filter.limit = 200;
            req.Filter.query = query;

            VidyoPortalUserService.VidyoPortalUserService client = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if (client == null)
                return;
            try
            {
                searchRes = client.search(req);
            }
            catch 
            {
                return;
            }

            Dispatcher.Invoke(new Action(() =>
            {
                stackPanelMyContacts.Children.Clear();
                stackPanelMyRoom.Visibility = Visibility.Collapsed;
                DispUsers(searchRes.Entity,true);
                // Sends -2 to the count label when results are shown and -1 when there are none,
                // in place of a count.
                if (stackPanelMyContacts.Children.Count > 0)
                    Interaction("UpdateLabelMyFriendCount", -2);
                else
                    Interaction("UpdateLabelMyFriendCount", -1);
            }));
        }

        /// <summary>
        /// Ends a search: shows the room panel again, clears the results and reloads both lists
        /// from the portal.
        /// </summary>
        public void CloseUserSearch(object query)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                stackPanelMyRoom.Visibility = Visibility.Visible;
                stackPanelMyContacts.Children.Clear();
            }));
            LoadMyselfRoomList("");
            LoadContactsList("");
        }
    }
}
