/*
 * Settings a date panel asks of its owner: time display, whether a value is required, and limits.
 */
namespace DSLib.com.lanmeno.dslib.form.common.ctrl
{
    public interface IDatePanel
    {
        bool isShowTime();
        bool isRequire();
        int getLimitUnit();
        int getLimitQty();
    }
}
