using System;
using System.Net.NetworkInformation;

namespace Tools
{
    public delegate void InternetStateChangedHandler(bool state, WinAPI.NetworkingMode networkingMode);

    /// <summary>网络连接状态，状态变化时发出 InternetStateChanged</summary>
    public class Internet
    {
        protected Internet() { }

        private static bool? lastState;
        private static InternetStateChangedHandler internetStateChanged;

        /// <summary>当前是否连网</summary>
        public static bool InternetState => GetState(out _);

        /// <summary>连网状态变化（state, 连接方式）</summary>
        public static event InternetStateChangedHandler InternetStateChanged
        {
            add
            {
                if (internetStateChanged == null)
                {
                    lastState = InternetState;
                    NetworkChange.NetworkAddressChanged += NetworkChanged;
                    NetworkChange.NetworkAvailabilityChanged += NetworkChanged;
                }
                internetStateChanged += value;
            }
            remove { internetStateChanged -= value; }
        }

        private static void NetworkChanged(object sender, EventArgs e)
        {
            bool state = GetState(out WinAPI.NetworkingMode mode);
            if (state == lastState) return;
            lastState = state;
            internetStateChanged?.Invoke(state, mode);
        }

        private static bool GetState(out WinAPI.NetworkingMode mode)
        {
            try
            {
                bool state = WinAPI.InternetGetConnectedState(out int flags, 0);
                mode = (WinAPI.NetworkingMode)flags;
                return state;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // 非 Windows 系统（如 Mono 下的测试）没有 wininet
                mode = WinAPI.NetworkingMode.Lan;
                return NetworkInterface.GetIsNetworkAvailable();
            }
        }
    }
}
