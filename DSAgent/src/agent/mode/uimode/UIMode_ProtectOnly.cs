/*
 * Mode 9: reuses every UIMode_LogOnly hook and changes only its code and display name.
 */
namespace DSAgent.com.lanmeno.dsclient.agent.mode.uimode {
    public class UIMode_ProtectOnly : UIMode_LogOnly {
        public override int getUIMode() {
            return 9;
        }

        public override string getUIModeName() {
            return "Protect Only 模式";
        }
    }
}
