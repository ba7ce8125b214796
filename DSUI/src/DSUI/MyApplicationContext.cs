/*
 * Builds the first Form1 and registers it as GUICtrl's main form. It then shows that form through
 * GUICtrl's mainForm field and starts GUICtrl.guiMain on a thread from GUICtrl.newThread. All of
 * this runs in the constructor that Application.Run receives.
 */
namespace DSUI
{
    using System.Windows.Forms;
    using com.lanmeno.dsclient.ui;

    public class MyApplicationContext : ApplicationContext
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MyApplicationContext()
        {
            //  Init
            Form1 FirstForm = new Form1();
            GUICtrl.getInstance().setMainForm(FirstForm);
            GUICtrl.getInstance().mainForm.startShow();

            //  Run gui main thread
            GUICtrl.getInstance().newThread(new System.Threading.ThreadStart(GUICtrl.getInstance().guiMain)).Start();
        }
    }
}
