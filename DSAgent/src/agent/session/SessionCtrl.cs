/*
 * Builds a session-control object from the session type in the DS settings, and supplies default
 * answers for session name, type and multi-session flag that the created subclasses may override.
 */
using DSShared.com.lanmeno.dsclient.property;

namespace DSAgent.com.lanmeno.dsclient.agent.session
{
    /** session 제어 */
    public class SessionCtrl
    {
        /// <summary>
        /// DS 설정상태를 토대로 세션컨트롤 개체를 생성한다
        /// </summary>
        public static SessionCtrl createSessionCtrlByDSSetting(DSSettingCtrl dsSettingCtrl)
        {
            // Type 1 yields multi-session control; 0 and any unrecognised value fall back to
            // single-session.
            switch (dsSettingCtrl.init_SessionType)
            {
                case 0: return new SingleSessionCtrl();
                case 1: return new MultiSessionCtrl();
                default: return new SingleSessionCtrl();
            }
        }

        /// <summary>
        /// 세션명
        /// </summary>
        public virtual string getSessionName()
        {
            return "Unknown";
        }

        /// <summary>
        /// 세션형태
        /// </summary>
        public virtual int getSessionType()
        {
            return 0;
        }

        /// <summary>
        /// 다중세션여부확인
        /// </summary>
        public virtual bool isMultiSession()
        {
            // The base class reports single-session.
            return false;
        }
    }
}
