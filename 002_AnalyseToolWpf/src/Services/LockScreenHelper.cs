/*
 * Keeps the display and system awake while ScreenTimeOutIgnore is true by calling the Win32
 * SetThreadExecutionState from its setter. Setting the flag false sends ES_CONTINUOUS alone, which
 * clears the earlier request. The getter only reports the last value set.
 */
using System.Runtime.InteropServices;

namespace AnalyseToolWpf.Services
{
    /// <summary>
    /// 讓電腦不要進入螢幕睡眠及螢幕關閉
    /// </summary>
    public static class LockScreenHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint SetThreadExecutionState(uint esFlags);

        // 持續套用設定；單獨設定時恢復正常狀態
        private const uint ES_CONTINUOUS = 0x80000000;

        // ES_CONTINUOUS 與 ES_DISPLAY_REQUIRED,螢幕保持啟動狀態
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        // 防止系統進入睡眠
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private static bool _screenTimeOutIgnore = false;
        /// <summary>
        /// 螢幕逾時忽略
        /// </summary>
        public static bool ScreenTimeOutIgnore
        {
            get
            {
                return _screenTimeOutIgnore;
            }
            set
            {
                _screenTimeOutIgnore = value;
                SetScreenLock(value);
            }
        }
        /// <summary>
        /// 設定螢幕與系統保持啟動狀態
        /// </summary>
        private static void SetScreenLock(bool isLock)
        {
            // With ES_CONTINUOUS the state holds until the next call from the same thread or until
            // that thread exits; the returned previous state is ignored.
            SetThreadExecutionState(isLock ? (ES_DISPLAY_REQUIRED | ES_SYSTEM_REQUIRED | ES_CONTINUOUS) : ES_CONTINUOUS);
        }

    }
}
