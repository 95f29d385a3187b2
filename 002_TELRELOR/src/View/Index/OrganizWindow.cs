/*
 * Lists the portal's users as rows in a scrolling column, in a single window built on demand.
 * Instance creates the window only when none exists, Loaded starts a background search, and the
 * rows are added on the UI thread; closing the window clears the instance, so the next call builds
 * a new one.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ServiceAccess;
using ServiceAccess.VidyoPortalUser;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// The organisation's members: every user the portal lists, one row each, as the contact list
    /// shows search results. One window at a time.
    /// </summary>
    public class OrganizWindow : Window
    {
        private static OrganizWindow instance;
        private readonly StackPanel stackPanelUsers = new StackPanel();

        public static bool IsHasSingle { get { return instance != null; } }

        public static OrganizWindow Instance()
        {
            if (instance == null) instance = new OrganizWindow();
            return instance;
        }

        private OrganizWindow()
        {
            Width = 300;
            Height = 500;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new ScrollViewer { Content = stackPanelUsers, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Closed += (s, e) => instance = null;
            // The search runs off the UI thread, so the window appears at once while the portal
            // answers.
            Loaded += (s, e) => Task.Factory.StartNew(LoadUsers);
        }

        private void LoadUsers()
        {
            try
            {
                // With no service the null-conditional call leaves response null; the empty query
                // asks for at most 200 users, and the Specified flags make the type and limit
                // fields count.
                SearchResponse response = VidyoPortalUserServiceWithAuthentication.VPUS?.search(new SearchRequest
                {
                    Filter = new Filter { query = "", EntityType = EntityType.USER, EntityTypeSpecified = true, limit = 200, limitSpecified = true }
                });
                // Rows are UI elements, so they are added through the window's dispatcher, and a
                // null response adds no rows.
                Dispatcher.Invoke(new Action(() =>
                {
                    foreach (Entity item in response?.Entity ?? new Entity[0])
                        stackPanelUsers.Children.Add(new UserControlUserItem { User = item, Isadd = true });
                }));
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("organization users", ex);
            }
        }
    }
}
