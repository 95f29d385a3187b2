/*
 * Asks the native client for the participants limit through an unmanaged request buffer.
 * GetLimitValue copies a fresh request structure into CoTaskMem and sends it. It reads the
 * structure back only when the call returns 0, then frees the buffer and returns ManualLimit, or 1
 * when the request fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ServiceAccess;
using TELRELOR.Interface;
using System.Runtime.InteropServices;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlParticipantsLimit.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlParticipantsLimit : BaseUserControl
    {
        public UserControlParticipantsLimit()
        {
            InitializeComponent();
        }

        private void BaseUserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
       
        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        private int GetLimitValue()
        {
            Vidyo32.VidyoClientRequestParticipantsLimit CRequest = new Vidyo32.VidyoClientRequestParticipantsLimit();
            int size = Marshal.SizeOf(CRequest);
            IntPtr pwq = Marshal.AllocCoTaskMem(size);
            Marshal.StructureToPtr(CRequest, pwq, true);
            // A return of 0 counts as success. Any other value skips the read-back and yields the
            // fallback 1.
            uint ret = Vidyo32.VidyoClientSendRequest(Vidyo32.VidyoClientRequest.VidyoClientRequestGetParticipantsLimit, pwq, size);
            if (ret == 0)
                CRequest = (Vidyo32.VidyoClientRequestParticipantsLimit)Marshal.PtrToStructure(pwq, typeof(Vidyo32.VidyoClientRequestParticipantsLimit));
            Marshal.FreeCoTaskMem(pwq);

            if (ret == 0)
                return (int)CRequest.ManualLimit;
            else
                return 1;
        }
    }
}
