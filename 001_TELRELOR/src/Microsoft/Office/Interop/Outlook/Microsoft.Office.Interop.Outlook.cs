/*
 * Local COM declarations for Outlook mail: two enums and a mail-item interface, all marked with
 * TypeIdentifier. This lets the runtime match them by GUID and name to Outlook's own types instead
 * of needing the Outlook interop assembly at run time. Each interface member is reached on the COM
 * object through its DispId, so only the members declared here can be called.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The numeric values are passed to Outlook unchanged, so they must match its type library.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlBodyFormat")]
    public enum OlBodyFormat
    {
        olFormatHTML = 2,
        olFormatPlain = 1,
        olFormatRichText = 3,
        olFormatUnspecified = 0
    }

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
    public enum OlItemType
    {
        olAppointmentItem = 1,
        olContactItem = 2,
        olDistributionListItem = 7,
        olJournalItem = 4,
        olMailItem = 0,
        olMobileItemMMS = 12,
        olMobileItemSMS = 11,
        olNoteItem = 5,
        olPostItem = 6,
        olTaskItem = 3
    }

    [ComImport, TypeIdentifier, Guid("00063034-0000-0000-C000-000000000046")]
    public interface _MailItem
    {
        /// <summary>
        /// Strings cross the COM boundary as BSTRs in both directions.
        /// </summary>
        [DispId(55)]
        string Subject { [MethodImpl(MethodImplOptions.InternalCall), DispId(55)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(55)] [param: MarshalAs(UnmanagedType.BStr), In] set; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xf0a6)]
        void Display([Optional, MarshalAs(UnmanagedType.Struct), In] object Modal);
        [DispId(0xf404)]
        string HTMLBody { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xf404)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0xf404)] [param: MarshalAs(UnmanagedType.BStr), In] set; }

        [DispId(0xe04)]
        string To { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xe04)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0xe04)] [param: MarshalAs(UnmanagedType.BStr), In] set; }

        /// <summary>
        /// Setting this to olFormatHTML makes Outlook treat the HTMLBody content as HTML.
        /// </summary>
        [DispId(0xfa49)]
        OlBodyFormat BodyFormat { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xfa49)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0xfa49)] [param: In] set; }
    }
}
