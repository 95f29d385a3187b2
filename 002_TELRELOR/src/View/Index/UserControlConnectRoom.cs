using System.Windows.Controls;
using System.Windows.Input;
using ServiceAccess.VidyoPortalUser;
using TELRELOR.Handler;
using TELRELOR.Interface;
using TELRELOR.View.UserControls;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// One room on a contact card: its name, and a click that enters it, asking for the PIN when
    /// the room has one and is not the user's own.
    /// </summary>
    public class UserControlConnectRoom : UserControl
    {
        private readonly Label label = new Label { Cursor = Cursors.Hand };
        private Entity user;

        public UserControlConnectRoom()
        {
            Content = label;
            MouseLeftButtonUp += (s, e) => Connect(user);
        }

        public Entity User
        {
            get { return user; }
            set { user = value; label.Content = value.displayName; }
        }

        /// <summary>
        /// A room the contact created, beside the contact's own room.
        /// </summary>
        public bool IsCreatedRoom { get; set; }

        internal static void Connect(Entity user)
        {
            if (BO.Resource.Conference.InMeeting)
            {
                WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMInMeeetingPleaseExit));
                return;
            }
            BO.Resource.Conference.CurrentConferenceID = user.entityID;
            BO.Resource.Conference.CurrentConferenceName = user.displayName;
            if (user.ownerID != BO.Resource.User.EntityId && user.RoomMode != null && user.RoomMode.hasPIN)
            {
                new WindowInputPin { User = user }.ShowDialog();
                return;
            }
            BO.Resource.Conference.ConferencePIN = string.Empty;
            WSOperate.JoinConferenceAsync(new JoinConferenceRequest { Item = user.entityID, ItemElementName = ItemChoiceType1.entityID });
        }
    }
}
