/*
 * Counts down to a forced re-login in the same way as the logout control, but always uses
 * EnforceReloginForm. enforceRelogin shows the form and starts countTime on a dsLib thread; each
 * second the loop updates the label, shows the form again at the snooze point, and flashes the
 * window on whole minutes. setReNotifyTime hides the form until that point, and reShowForm brings
 * it back sooner. When time runs out while active, the owner's enforceRelogin is called without a
 * reason text. cancelCtrl closes the form, resets the count fields and stops the loop.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace DSLib.com.lanmeno.dslib.form.retry.data
{
   public class EnforceReloginCtrl
   {
       public DSFormLib dsLib;
       public IEnforceReloginFormOwner owner;

       private EnforceReloginForm thisForm;

       public int reNotifyTime = -1;
       public int exitTime = -1;
       public int displayTime = 0;

       public int timer = 0;

       /// <summary>
       /// This starts true, but enforceRelogin sets it before any counting thread starts.
       /// </summary>
       private bool isWork = true;

       public EnforceReloginCtrl(DSFormLib lib, IEnforceReloginFormOwner o)
       {
           dsLib = lib;
           owner = o;
       }

       public void enforceRelogin(int afterTime)
       {
           exitTime = afterTime * 60 * 1000;
           displayTime = exitTime;
           isWork = true;
           if (thisForm == null)
           {
               thisForm = new EnforceReloginForm();
               thisForm.initForm(dsLib, this, afterTime);
               thisForm.Show();
               dsLib.newThread(new ThreadStart(this.countTime)).Start();
           }
           else
           {
               timer = 0;
               reNotifyTime = -1;
               thisForm.initForm(dsLib, this, afterTime);
               thisForm.Show();
           }
       }

        /// <summary>
        /// Shows a form hidden by setReNotifyTime but leaves reNotifyTime set, so the loop shows it
        /// again when that point arrives.
        /// </summary>
        public void reShowForm()
       {
           if (thisForm != null)
           {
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
           if (reTime > displayTime)
           {
               return;
           }
           // Example: with 300000 ms left, afterTime 2 hides the form until displayTime reaches
           // 120000.
           thisForm.Hide();
           reNotifyTime = reTime;
       }

       public void cancelCtrl()
       {
           if (thisForm != null)
           {
               thisForm.CloseEnforceReloginForm();
               thisForm = null;
           }
           isWork = false;
           reNotifyTime = -1;
           exitTime = -1;
           displayTime = 0;
           timer = 0;
       }

       public void countTime()
       {
           timer = 0;
           while (isWork && timer < exitTime)
           {
               try
               {
                   displayTime = exitTime - timer;
                   // thisForm is read from the field both here and inside the delegate, which
                   // Invoke runs on the form's UI thread before returning.
                   thisForm.Invoke((MethodInvoker)delegate
                   {
                       thisForm.setTimeLabel(displayTime);
                       if (reNotifyTime >= displayTime)
                       {
                           thisForm.Show();
                           reNotifyTime = -1;
                       }
                       if ((displayTime % 60000) == 0)
                       {
                           dsLib.getGUtilCtrl().flashWindow(thisForm.Handle, true);
                       }
                   });
               }
               catch (Exception ex)
               {
                   dsLib.writeException(ex);
               }
               Thread.Sleep(1000);
               timer += 1000;
           }
           // Here the form is closed and thisForm cleared but the fields keep their values, unlike the
           // logout path, which calls cancelCtrl.
           if (isWork)
           {
               thisForm.CloseEnforceReloginForm();
               thisForm = null;
               // The owner is told only that the time ran out; no reason string is passed.
               owner.enforceRelogin();
           }
       }

   }
}
