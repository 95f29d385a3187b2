/*
 * Decides whether an add-contact control is shown for an entity ID: it is collapsed for a null
 * value, for the signed-in user's own entity, or when the ID is already in User.MyContacts, and
 * visible otherwise. User state is read afresh on every conversion.
 */
using System;
using System.Linq;
using System.Windows.Data;
using ServiceAccess.VidyoPortalUser;
using static TELRELOR.BO.Resource;

namespace TELRELOR.View.Main
{
    [ValueConversion(typeof(int), typeof(System.Object))]
    public class AddContactVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return System.Windows.Visibility.Collapsed;
            }
            string entityID = value.ToString();
            string myEntityId = User.EntityId;
            var myContactEntity = User.MyContacts;

            if (entityID== myEntityId)
            {
                return System.Windows.Visibility.Collapsed;
            }
            if (myContactEntity == null)
            {
                return System.Windows.Visibility.Visible;
            }
            // IDs match by exact string equality; a match anywhere in the list collapses the
            // control.
            var contactEntity = (myContactEntity as Entity[]).Where(x=>x.entityID==entityID).LastOrDefault();
            return contactEntity==null?System.Windows.Visibility.Visible:System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way, so ConvertBack just returns null.
            return null;
        }
    }
}
