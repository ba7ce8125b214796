using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace LorviTo.OverlayIcon
{
    public class KeyboardInfo
    {
        #region Fields 私有成員
        #endregion

        #region Constructors 建構方法
        private KeyboardInfo()
        {
        }
        #endregion

        #region Methods 操作

        [DllImport("user32", EntryPoint = "GetKeyState")]
        private static extern short GetKeyState(int vKey);
        /// <summary>
        /// Keys.Alt is a modifier flag rather than a virtual-key code, so it is mapped to VK_MENU
        /// (18) before the query.
        /// </summary>
        public static KeyStateInfo GetKeyState(Keys key)
        {
            int vKey = (int)key;
            if (key == Keys.Alt)
            {
                vKey = 18; // VK_MENU = 18,
            }
            short result = GetKeyState(vKey);
            // A held key sets bit 15, which makes the short negative; e.g. -127 (0xFF81) gives Low
            // 0xFF81, not 1.
            int keyState = Low(result);
            int isTogged = High(result);
            bool isPressed = keyState == 1;
            bool toggled = isTogged == 1;
            return new KeyStateInfo(key, toggled, isPressed);
        }
        /// <summary>
        /// A negative short is sign-extended, so the shift by 16 keeps only ones; the mask reduces
        /// that to 1.
        /// </summary>
        private static int High(int keyState)
        {
            if (keyState > 0)
            {
                return keyState >> 16;
            }
            return (keyState >> 16) & 1;
        }
        private static int Low(int keyState)
        {
            return keyState & 0xFFFF;
        }
        #endregion

        #region Properties 屬性
        #endregion


    }
}
