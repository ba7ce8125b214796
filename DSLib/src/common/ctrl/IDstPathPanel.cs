/*
 * Supplies the localized messages that the destination path panel shows.
 */
namespace DSLib.com.lanmeno.dslib.form.common.ctrl
{
    public interface IDstPathPanel {
        string getMsg_InfoMsg_EncryptForm_Msg4();
        string getMsg_InfoMsg_EncryptForm_Msg5();
        string getMsg_InfoMsg_EncryptForm_Msg2();
        string getMsg_InfoMsg_EncryptForm_Msg3();

    }
}
