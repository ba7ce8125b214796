/*
 * Creates and shows the main form through AgentMgr, then starts the agent.
 */
using System.Windows.Forms;
using DSAgent.com.lanmeno.dsclient.agent.mode;

namespace DSAgent {
	public class MyApplicationContext : ApplicationContext {
		public MyApplicationContext() {
			AgentMgr.getInstance().guiCtrl.mainForm = new Form1();
			AgentMgr.getInstance().guiCtrl.mainForm.Show();
			AgentMgr.getInstance().startAgent();
		}
	}
}
