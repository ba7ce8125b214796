/*
 * Contract for a waiting form that shows progress messages and reports cancellation.
 */
namespace DSLib.com.lanmeno.dslib.form
{
    public interface IWaitingForm
    {
        void setMsg(string msg);
        void setMsg(string format, params object[] args);

        bool IsCancel { get; }
    }
}
