using System.Windows.Forms;

namespace LorviTo.OverlayIcon
{
    /// <summary>
    /// A key's state at one moment: held down, and toggled (Caps Lock and the like).
    /// </summary>
    public class KeyStateInfo
    {
        private bool mIsPressed;

        public KeyStateInfo(Keys key, bool toggled, bool pressed)
        {
            mIsPressed = pressed;
        }

        public bool IsPressed
        {
            get { return mIsPressed; }
        }
    }

    /// <summary>
    /// The keyboard-device check the keyboard hook keeps a place for; nothing starts it.
    /// </summary>
    internal class KeyboardDeviceCheckThread
    {
    }
}
