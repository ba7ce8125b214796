/*
 * Swallows WM_CLOSE, WM_QUIT and WM_DESTROY in the application's message loop before dispatch.
 * Returning true from PreFilterMessage drops the message, and false lets any other message
 * through.
 */
namespace DSUI
{
    using System.Windows.Forms;


    public class CloseMessageFilter : IMessageFilter
    {
        private const int WM_DESTROY = 0x0002;
        private const int WM_CLOSE = 0x0010;
        private const int WM_QUIT = 0x0012;

        #region IMessageFilter 成員

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            // 擋住關閉訊息
            switch (m.Msg)
            {
                case WM_CLOSE:
                case WM_QUIT:
                case WM_DESTROY:
                    return true;
            }
            return false;
        }

        #endregion IMessageFilter 成員
    }
}
