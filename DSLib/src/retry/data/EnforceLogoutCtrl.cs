/*
 * Counts down to a forced logout. enforceLogout converts minutes to milliseconds, shows the form
 * that createEnforceForm builds, and starts countTime on a thread obtained from dsLib. Once a
 * second, countTime updates the form's time label on its UI thread, shows the form again when the
 * time left reaches the point set by setReNotifyTime, and flashes the window on whole minutes. If
 * the count runs out while still active, it calls cancelCtrl and passes the owner a reason text.
 * Calling cancelCtrl clears isWork, which the loop checks on every pass, so it stops the count.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace DSLib.com.lanmeno.dslib.form.retry.data
{
   public class EnforceLogoutCtrl
   {
       public DSFormLib dsLib;
       public IEnforceLogoutFormOwner owner;

       private Form thisForm;

       /// <summary>
       /// A value of -1 means no re-notify point is pending.
       /// </summary>
       public int reNotifyTime = -1;
       public int exitTime = -1;
       public int displayTime = 0;

       public int timer = 0;

       protected bool isWork = false;

       public EnforceLogoutCtrl(DSFormLib lib, IEnforceLogoutFormOwner o)
       {
           this.dsLib = lib;
           this.owner = o;
       }

       public virtual System.Windows.Forms.Form createEnforceForm()
       {
           return new EnforceLogoutForm();
       }

       public virtual string getEnforceReason()
       {
           // The product name is passed as both format arguments.
           return string.Format(this.dsLib.getResString("EnforceLogoutCtrl_Msg1"), this.dsLib.getOwner().getProductName(), this.dsLib.getOwner().getProductName());
       }

       public virtual void enforceLogout(int afterTime)
       {
           // For example, afterTime 5 gives 300000 ms.
           exitTime = afterTime * 60 * 1000;
           displayTime = exitTime;
           isWork = true;
           // Only the first call creates the form and starts a thread; a later call reuses both
           // and restarts the count.
           if (thisForm == null)
           {
               thisForm = createEnforceForm();
               (thisForm as IEnforceForm).initForm(dsLib, this, afterTime);
               thisForm.Show();
               dsLib.newThread(new ThreadStart(this.countTime)).Start();
           }
           else
           {
               // Resetting timer makes the running loop count again from the new exitTime.
               timer = 0;
               reNotifyTime = -1;
               (thisForm as IEnforceForm).initForm(dsLib, this, afterTime);
               thisForm.Show();
           }
       }

       public void setReNotifyTime(int afterTime)
       {
           if (thisForm == null)
           {
               return;
           }
           int reTime = afterTime * 60 * 1000;
           // A snooze longer than the time left is ignored and the form stays visible; 10 minutes
           // (600000) against 300000 left does nothing.
           if (reTime > displayTime)
           {
               return;
           }
           thisForm.Hide();
           reNotifyTime = reTime;
       }

       public void cancelCtrl()
       {
           if (thisForm != null)
           {
               (thisForm as IEnforceForm).closeEnforceForm();
               thisForm = null;
           }
           isWork = false;
           reNotifyTime = -1;
           exitTime = -1;
           displayTime = 0;
           timer = 0;
       }

       public bool isAlreadyWork()
       {
           return isWork;
       }

       public void countTime()
       {
           timer = 0;
           while (isWork && timer < exitTime)
           {
               try
               {
                   displayTime = exitTime - timer;
                   // A local copy gives the delegate a fixed reference even if cancelCtrl later
                   // clears thisForm; a null form throws into the catch, which logs and keeps
                   // counting.
                   Form form = thisForm;
                   form.Invoke((MethodInvoker)delegate
                   {
                       (form as IEnforceForm).setTimeLabel(displayTime);
                       if (reNotifyTime >= displayTime)
                       {
                           form.Show();
                           reNotifyTime = -1;
                       }
                       // displayTime falls by 1000 from a minute multiple, so 300000 and 240000
                       // flash while 299000 does not.
                       if ((displayTime % 60000) == 0)
                       {
                           dsLib.getGUtilCtrl().flashWindow(form.Handle, true);
                       }
                   });
               }
               catch (Exception ex)
               {
                   dsLib.writeException(ex);
               }
               Thread.Sleep(1000);
               // Elapsed time is counted by adding 1000 per pass, not read from a clock, so time
               // spent in Invoke is not counted.
               timer += 1000;
           }
           // A false isWork here means cancelCtrl already ran, so nothing further happens.
           if (isWork)
           {
               cancelCtrl();
               this.owner.enforceLogout(getEnforceReason());
           }
       }
   }
}
