using System;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// These values must match the Outlook type library; the jump to 11 is deliberate and
    /// olMobileItemMMS follows as 12.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
    public enum OlItemType
    {
        olMailItem,
        olAppointmentItem,
        olContactItem,
        olTaskItem,
        olJournalItem,
        olNoteItem,
        olPostItem,
        olDistributionListItem,
        olMobileItemSMS = 11,
        olMobileItemMMS
    }

    /// <summary>
    /// Declared locally with a TypeIdentifier so the Outlook type is embedded and matched by
    /// identity at runtime.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlBodyFormat")]
    public enum OlBodyFormat
    {
        olFormatUnspecified,
        olFormatPlain,
        olFormatHTML,
        olFormatRichText
    }

    /// <summary>
    /// An embedded COM interface: each DispId must match Outlook's dispatch ids, and only the
    /// members declared here can be called through it.
    /// </summary>
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("00063034-0000-0000-C000-000000000046"), System.Runtime.InteropServices.TypeIdentifier]
    public interface _MailItem
    {
        //
        // 摘要:
        //     Returns or sets a System.String value that represents the subject of this item.
        [System.Runtime.InteropServices.DispId(55)]
        string Subject { [System.Runtime.InteropServices.DispId(55), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.InteropServices.DispId(55), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [param: System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        //
        // 摘要:
        //     Displays this item in its inspector window.
        //
        // 参数:
        //   Modal:
        //     True if this item is displayed modally. Optional. The default value is False.
        [System.Runtime.InteropServices.DispId(61606)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Display([System.Runtime.InteropServices.In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Modal);

        //
        // 摘要:
        //     Gets or sets a System.String value that represents the HTML body of this message.
        [System.Runtime.InteropServices.DispId(62468)]
        string HTMLBody { [System.Runtime.InteropServices.DispId(62468)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        get; [System.Runtime.InteropServices.DispId(62468)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [param: System.Runtime.InteropServices.In]
        [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        set; }

        //
        // 摘要:
        //     Gets or sets a System.String value representing the display names of all To recipients
        //     for this Outlook item.
        [System.Runtime.InteropServices.DispId(3588)]
        string To { [System.Runtime.InteropServices.DispId(3588)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        get; [System.Runtime.InteropServices.DispId(3588)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [param: System.Runtime.InteropServices.In]
        [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        set; }

        //
        // 摘要:
        //     Returns or sets a value that represents the format of the message
        //     body.
        [System.Runtime.InteropServices.DispId(64073)]
        Microsoft.Office.Interop.Outlook.OlBodyFormat BodyFormat { [System.Runtime.InteropServices.DispId(64073)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        get; [System.Runtime.InteropServices.DispId(64073)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [param: System.Runtime.InteropServices.In]
        set; }
    }
}
