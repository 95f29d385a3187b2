/*
 * Static helpers that drive a video client and a native window. Most methods fill a small in-event
 * struct, marshal it to unmanaged memory with MarshalConvert.InstanceToPtr, and pass the pointer
 * and its size to Vidyo32.VidyoClientSendEvent under a matching event code. MuteDock keeps the
 * preview mode in a static field and moves it one step on each call. GetMethod looks up public
 * methods by name, so the method names are part of how callers reach them.
 */
using System;
using Tools;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ServiceAccess
{
	public class ClientMethods
	{

		[DllImport("user32.dll")]
		public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

		private const int SW_SHOWMINIMIZED = 2;
		private const int SW_SHOWNORMAL = 1;

		/// <summary>
		/// Static, so every caller shares it; it starts at PIP, so the first MuteDock call sends
		/// DOCK.
		/// </summary>
		private static Vidyo32.VidyoClientPreviewMode Preview = Vidyo32.VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_PIP;



		//----------------------------------------------------
		//方法

		//視訊靜音setting:true會停止視訊发送 
		public static void MuteVIDEO(bool param){
			Vidyo32.VidyoClientInEventMute temp = new Vidyo32.VidyoClientInEventMute();
			temp.isMuted = Vidyo32.VidyoBool.VIDYO_FALSE;
			
			if(param)
			{
				temp.isMuted = Vidyo32.VidyoBool.VIDYO_TRUE;
			}
			int size;
			IntPtr data = MarshalConvert.InstanceToPtr(temp,out size);
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_MUTE_VIDEO, data, size);
        }

		//輪循模式
		public static void ChangeVideoLayout(object param){
			Vidyo32.VidyoClientInEventLayout temp = new Vidyo32.VidyoClientInEventLayout();
			
			// param must be a boxed bool, or the cast throws InvalidCastException.
			temp.numPreferred = (bool)param ? 1u : 0u;
			
			int size;
			IntPtr data = MarshalConvert.InstanceToPtr(temp,out size);
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_LAYOUT, data, size);
		}
		
		
		//小視訊畫面模式
		public static void MuteDock(object param){
			
			// The mode cycles NONE to PIP to DOCK to NONE, and any other value also becomes NONE;
			// from the starting PIP, three calls send DOCK, NONE, then PIP.
			switch(Preview){
				case Vidyo32.VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_NONE:
					Preview =Vidyo32.VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_PIP;
					break;
				case Vidyo32.VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_PIP:
					Preview =Vidyo32.VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_DOCK;
					break;
				default:
					Preview =Vidyo32.VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_NONE;
					break;
			}
			
			Vidyo32.VidyoClientInEventPreview temp = new Vidyo32.VidyoClientInEventPreview();
			
			temp.PreviewMode = Preview;
			temp.primaryDisplay = Vidyo32.VidyoBool.VIDYO_FALSE;
			
			int size;
			IntPtr data = MarshalConvert.InstanceToPtr(temp,out size);
            // param is ignored here; only the static Preview field decides the mode that is sent.
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_PREVIEW, data, size);
		}
		
		
		//麥克風靜音setting:true時會停止麥克風收音
		public static void MuteMicrophone(bool param){
			Vidyo32.VidyoClientInEventMute temp = new Vidyo32.VidyoClientInEventMute();
			
			temp.isMuted = ((param)? Vidyo32.VidyoBool.VIDYO_TRUE : Vidyo32.VidyoBool.VIDYO_FALSE);
			
			int size;
			IntPtr data = MarshalConvert.InstanceToPtr(temp,out size);
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_MUTE_AUDIO_IN, data, size);	
		}
		
		//喇叭靜音setting:true時會停止播放麥克風收音
		public static void MuteSpeaker(bool param){
			Vidyo32.VidyoClientInEventMute temp = new Vidyo32.VidyoClientInEventMute();
			
			temp.isMuted = ((param)? Vidyo32.VidyoBool.VIDYO_TRUE : Vidyo32.VidyoBool.VIDYO_FALSE);
			
			int size;
			IntPtr data = MarshalConvert.InstanceToPtr(temp,out size);
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_MUTE_AUDIO_OUT, data, size);
		}
		
		
		//分享螢幕 param為要分享的視窗控制代碼
        public static void ShareLocalExe(object param){
			
			// param must be a boxed IntPtr window handle, or unboxing throws.
			IntPtr WndHandle = (IntPtr)param;
			
            // The window is minimized first, then restored with SW_SHOWNORMAL, which activates and
            // displays it.
            ShowWindow(WndHandle, SW_SHOWMINIMIZED);
            ShowWindow(WndHandle, SW_SHOWNORMAL);
        }
		
		//呼叫相對應事件名稱的方法
		//tagName為事件名稱 param為要帶入方法內之參數
		public static void GetMethod(string tagname, params object[] param)
		{   
			ClientMethods test = new ClientMethods();
			// Type.GetMethod(string) matches public methods by exact, case-sensitive name; an
			// unknown name returns null and nothing runs.
			MethodInfo MyMethodinfo = test.GetType().GetMethod(tagname);
			
			if (MyMethodinfo != null)
			{
				// The param count and types must fit the target method, or Invoke throws; for
				// example, GetMethod("MuteSpeaker", true) calls MuteSpeaker(true).
				MyMethodinfo.Invoke(test, param);
			}
		}
	}
	
	
	
	
}
