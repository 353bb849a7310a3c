/*
 * Changes the system volume by simulating presses of the keyboard's volume keys through user32.
 * Each public method sends one key-down and one key-up event for its key. One call is therefore
 * one volume step or one mute toggle, and the system decides the step size.
 */
using System.Runtime.InteropServices;

namespace CymeTia.Helper
{
    public class SimpleSoundControl
    {
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);
        [DllImport("user32.dll")]
        private static extern byte MapVirtualKey(uint uCode, uint uMapType);


        /// <summary>
        /// Virtual-key codes of the three volume keys; the two flags mark an event as an extended
        /// key and as a key release.
        /// </summary>
        private const byte VK_VOLUME_MUTE = 0xAD;
        private const byte VK_VOLUME_DOWN = 0xAE;
        private const byte VK_VOLUME_UP = 0xAF;
        private const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        /// <summary>
        /// 增大音量
        /// </summary>
        public static void VolumeUp()
        {
            // MapVirtualKey with map type 0 converts the virtual-key code to its scan code. The
            // release event carries the same codes plus KEYEVENTF_KEYUP, so the key is not left
            // held down.
            keybd_event(VK_VOLUME_UP, MapVirtualKey(VK_VOLUME_UP, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_UP, MapVirtualKey(VK_VOLUME_UP, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
        /// <summary>
        /// 减小音量
        /// </summary>
        public static void VolumeDown()
        {
            keybd_event(VK_VOLUME_DOWN, MapVirtualKey(VK_VOLUME_DOWN, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_DOWN, MapVirtualKey(VK_VOLUME_DOWN, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
        /// <summary>
        /// 静音，再按一次恢复。
        /// </summary>
        public static void Mute()
        {
            keybd_event(VK_VOLUME_MUTE, MapVirtualKey(VK_VOLUME_MUTE, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_MUTE, MapVirtualKey(VK_VOLUME_MUTE, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }

    }
}
