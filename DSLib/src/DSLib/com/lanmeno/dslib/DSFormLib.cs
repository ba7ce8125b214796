/*
 * Wraps a DSLib core with the Windows Forms side of the program. It shows and flashes forms and
 * builds a taskbar notifier on demand. It runs modal message, confirm, exception and waiting
 * dialogs. It switches language on registered forms, creates threads that carry the owner's
 * culture, and walks control trees to apply resources and right-to-left layout. The
 * I_DSFormLib_Owner passed to the constructor supplies the settings, and they are read again on
 * each call, so a changed flag takes effect on the next call. Dialog helpers create a form, show
 * it modally, read its result and dispose it, unless they return the form itself; the notifier and
 * the language-form list persist across calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
                 
using System.IO;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using BrightIdeasSoftware;

using DSLib.com.lanmeno.dslib.form;
    
namespace DSLib.com.lanmeno.dslib
{
    public class DSFormLib : DSLib
    {

        /// <summary>
        /// The same owner object given to the base constructor, kept here under its form-specific
        /// interface so the flags and culture below can be read from it.
        /// </summary>
        private I_DSFormLib_Owner formOwner;
        public I_DSFormLib_Owner getFormOwner() { return formOwner; }

        /// <summary>
        /// Returns the very same object as getFormOwner; both names give callers access to the
        /// owner's settings.
        /// </summary>
        public I_DSFormLib_Owner getConfig() { return formOwner; }

        public DSFormLib(I_DSFormLib_Owner o) : base(o)
        {
            this.formOwner = o;

            // From here on the owner's LanguageChange event holds a reference to this instance,
            // and every raised change runs changeLangUI over the registered forms.
            formOwner.LanguageChange += changeLangUI;
        }

        // ////////////////////////////////////////////////////////////////////////
        // form 아이콘 깜빡이기
        // ////////////////////////////////////////////////////////////////////////
        public void flashWindow(Form f)
        {
            // Does nothing unless the owner's flash setting is on. Reading f.Handle creates the
            // native window if it does not exist yet, so the form need not be shown first.
            if (formOwner.isFlashWindow())
            {
                getGUtilCtrl().flashWindow(f.Handle, true);
            }
        }
        
        // ////////////////////////////////////////////////////////////////////////
        // form 윈도우 활성화
        // ////////////////////////////////////////////////////////////////////////
        public void formShown(Form form)
        {
            // Activate is called before flashing, so the window is brought forward first and the
            // flash request then runs under the owner's flash setting.
            form.Activate();
            flashWindow(form);
        }
        
        // ////////////////////////////////////////////////////////////////////////
        // form 윈도우 화면 보여줄때 하이라이트 주기
        // ////////////////////////////////////////////////////////////////////////
        public void showForm(Form form)
        {
            // Delegates with a null owner, which the overload below turns into a plain ownerless
            // Show.
            showForm(form, null);
        }

        public void showForm(Form form, System.Windows.Forms.IWin32Window owner)
        {
            // A null owner selects the ownerless Show; otherwise the form is shown owned by the
            // given window.
            if (owner == null)
            {
                form.Show();
            }
            else
            {
                form.Show(owner);
            }
            // After the form is visible, the utility control is asked to raise it, whichever Show
            // path was taken.
            getGUtilCtrl().setTopWindows(form);
            
        }        
        // ////////////////////////////////////////////////////////////////////////
        // taskbar notifier UI 초기화
        // ////////////////////////////////////////////////////////////////////////
        private ZenraraTaskbarNotifier zenraraTaskbarNotifier = null;
        /// <summary>
        /// Builds the notifier at most once. It returns at once when taskbar messages are disabled
        /// or an instance already exists, and the test and creation both run under lock(this), so
        /// two threads calling together create one instance. If an exception occurs after
        /// construction, it is logged and the field stays set, so later calls return early and do
        /// not retry.
        /// </summary>
        public void newTaskbarNotifier()
        {
            if (!(formOwner.isEnableTaskbarMsg()))
                return;

            try
            {
                lock (this)
                {
                    if (zenraraTaskbarNotifier != null) return;

                    zenraraTaskbarNotifier = new ZenraraTaskbarNotifier(this);

                    // The background is first looked for as res\Taskbar_BG.bmp under the program
                    // config path, so a file placed there replaces the built-in image.
                    String tbgImg = formOwner.getProgramConfigPath("res\\Taskbar_BG.bmp");

                    if (File.Exists(tbgImg))
                    {
                        try
                        {
                            System.Drawing.Image img = imageFromFile(tbgImg);
                            zenraraTaskbarNotifier.SetBackgroundBitmap(img, Color.FromArgb(255, 0, 255));
                        }
                        catch (Exception e)
                        {
                            // A file that exists but fails to load is logged, and the embedded
                            // Taskbar_BG resource is used instead, so the notifier always gets a
                            // background.
                            this.logException(e);
                            zenraraTaskbarNotifier.SetBackgroundBitmap(getResImage("Taskbar_BG"), Color.FromArgb(255, 0, 255));
                        }
                    }
                    else
                    {
                        // With no file on disk, the embedded resource is used directly.
                        zenraraTaskbarNotifier.SetBackgroundBitmap(getResImage("Taskbar_BG"), Color.FromArgb(255, 0, 255));
                    }

                    // The close bitmap, its point and both rectangles repeat the values in
                    // resetTaskbarMsgUI; change them in both places together.
                    zenraraTaskbarNotifier.SetCloseBitmap(getResImage("Taskbar_Close"), Color.FromArgb(255, 0, 255), new System.Drawing.Point(227, 8));
                    zenraraTaskbarNotifier.TitleRectangle = new Rectangle(75, 15, 150, 25);
                    zenraraTaskbarNotifier.ContentRectangle = new Rectangle(18, 44, 213, 73);

                    // start() comes last, so the notifier only runs once its bitmaps and
                    // rectangles are all in place.
                    zenraraTaskbarNotifier.start();
                }
                
            }
            catch (Exception e)        {                logException(e);            }
        }

        /// <summary>
        /// Reapplies the background, close bitmap and rectangles to an existing notifier without
        /// creating or restarting it. It does nothing if messages are disabled or no notifier was
        /// built yet. It shares lock(this) with newTaskbarNotifier, so it cannot interleave with
        /// creation.
        /// </summary>
        public void resetTaskbarMsgUI()
        {
            if (!(formOwner.isEnableTaskbarMsg()))
                return;

            lock (this)
            {
                if (zenraraTaskbarNotifier == null) return;

                try
                {
                    // Same lookup as in creation: a config-path file that exists and loads wins;
                    // otherwise, or on a load error, the embedded Taskbar_BG is used.
                    String tbgImg = formOwner.getProgramConfigPath("res\\Taskbar_BG.bmp");

                    if (File.Exists(tbgImg))
                    {
                        try
                        {
                            System.Drawing.Image img = imageFromFile(tbgImg);
                            zenraraTaskbarNotifier.SetBackgroundBitmap(img, Color.FromArgb(255, 0, 255));
                        }
                        catch (Exception e)
                        {
                            this.logException(e);
                            zenraraTaskbarNotifier.SetBackgroundBitmap(getResImage("Taskbar_BG"), Color.FromArgb(255, 0, 255));
                        }
                    }
                    else
                    {
                        zenraraTaskbarNotifier.SetBackgroundBitmap(getResImage("Taskbar_BG"), Color.FromArgb(255, 0, 255));
                    }

                    zenraraTaskbarNotifier.SetCloseBitmap(getResImage("Taskbar_Close"), Color.FromArgb(255, 0, 255), new System.Drawing.Point(227, 8));
                    zenraraTaskbarNotifier.TitleRectangle = new Rectangle(75, 15, 150, 25);
                    zenraraTaskbarNotifier.ContentRectangle = new Rectangle(18, 44, 213, 73);

                }
                catch (Exception e) { logException(e); }                    
            }                       
        }

        // ////////////////////////////////////////////////////////////////////////
        // task bar에 간단한 메시지 보내기
        // ////////////////////////////////////////////////////////////////////////
        public void showTaskbarMsg(string title, string msg)
        {
            // Messages are silently dropped when the owner disables taskbar messages.
            if (!(formOwner.isEnableTaskbarMsg()))
                return;

            try
            {
                // This null test runs outside the lock; newTaskbarNotifier repeats it under lock,
                // so concurrent first calls still build one notifier.
                if (zenraraTaskbarNotifier == null)
                {
                    newTaskbarNotifier();
                }

                // A fresh message object is made per call and bound to this library; only title
                // and content are filled in.
                TaskbarNotifierMsg tbn = new TaskbarNotifierMsg(this);

                tbn.title = title;
                tbn.content = msg;

                // If creation failed and the field is still null, this call throws, and the catch
                // below logs it, so the message is lost and not passed to the caller.
                zenraraTaskbarNotifier.putMsgToQueue(tbn);
            }
            catch(Exception e)
            {
                logException(e);
            }
        }

        /// <summary>
        /// Queues a caller-built message as is. It follows the same lazy creation and
        /// log-on-failure path as the title/text overload.
        /// </summary>
        public void showTaskbarMsg(TaskbarNotifierMsg msg)
        {
            if (!(formOwner.isEnableTaskbarMsg()))
                return;

            try
            {
                if (zenraraTaskbarNotifier == null)
                {
                    newTaskbarNotifier();
                }
                zenraraTaskbarNotifier.putMsgToQueue(msg);
            }
            catch(Exception e)
            {
                logException(e);
            }
        }

        /// <summary>
        /// Unlike the show methods, this does not consult the enabled flag; it hides whenever a
        /// notifier exists and returns quietly when none was built.
        /// </summary>
        public void hideTaskbarMsg()
        {
            if (zenraraTaskbarNotifier == null)
            {
                return;
            }

            try{
                zenraraTaskbarNotifier.Hide();
            }
            catch(Exception e)
            {
                logException(e);
            }
        }


        /// formCommonConformMsgBox for textboox
        public string showConfirmTextBox(string msg)
        {
            // The title always comes from the SystemMsg_Title resource string; only the prompt
            // text varies per call.
            ConformTextForm conformForm = new ConformTextForm(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);
            conformForm.ShowDialog();

            // The result flag and the typed text are both read before Dispose, because the form is
            // no longer used after that.
            bool b = conformForm.isOK;
            String s = conformForm.getInputText();

            conformForm.Dispose();

            // Confirmed returns the typed text, anything else returns null, so callers tell cancel
            // from confirm by a null result.
            if (b)
            {
                return s;
            }
            else
            {
                return null;
            }
        }

        public string showConfirmTextBox(string msg, Int32 limitMaxLen)
        {
            ConformTextForm conformForm = new ConformTextForm(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);
            // Same prompt as above, plus a maximum input length handed to the form before it is
            // shown.
            conformForm.setInputTextMaxLength(limitMaxLen);

            conformForm.ShowDialog();

            bool b = conformForm.isOK;
            String s = conformForm.getInputText();

            conformForm.Dispose();

            if (b)
            {
                return s;
            }
            else
            {
                return null;
            }
        }

        public string showConfirmTextBox(string msg, int limitMaxLen, string[] denyStrAry)
        {
            ConformTextForm conformForm = new ConformTextForm(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);
            conformForm.setInputTextMaxLength(limitMaxLen);
            // Adds a list of strings passed to the form through setDenyStrAry, set before
            // ShowDialog so it is in place while the user types.
            conformForm.setDenyStrAry(denyStrAry);

            conformForm.ShowDialog();

            bool b = conformForm.isOK;
            String s = conformForm.getInputText();

            conformForm.Dispose();

            if (b)
            {
                return s;
            }
            else
            {
                return null;
            }
        }

        public string showConfirmTextBox(string msg, string init_InputText, int limitMaxLen, string[] denyStrAry)
        {
            ConformTextForm conformForm = new ConformTextForm(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);
            conformForm.setInputTextMaxLength(limitMaxLen);
            conformForm.setDenyStrAry(denyStrAry);
            // Prefills the input box; the length limit and deny list are set first, then the
            // initial text.
            conformForm.setInitInputText(init_InputText);

            conformForm.ShowDialog();

            bool b = conformForm.isOK;
            String s = conformForm.getInputText();

            conformForm.Dispose();

            if (b)
            {
                return s;
            }
            else
            {
                return null;
            }
        }
        /// formCommonConformMsgBox 
        public Boolean showSystemCheckMsgBox(String msg)
        {
            // Returns the form's confirm flag, read before disposal; closing the dialog any way
            // other than confirming returns whatever isOK holds then.
            ConformMsgForm conformForm = new ConformMsgForm(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);

            conformForm.ShowDialog();

            bool b = conformForm.isOK;
            
            conformForm.Dispose();

            return b;
        }

        public Boolean showSystemCheckMsgBox(System.Windows.Forms.IWin32Window owner, String msg)
        {
            ConformMsgForm conformForm = new ConformMsgForm(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);

            // Same as above but modal to the given owner window.
            conformForm.ShowDialog(owner);

            bool b = conformForm.isOK;

            conformForm.Dispose();

            return b;
        }

        /// formCommonConformMsgBox 
        public ConformMsgForm2 showSystemCheckMsgBox2(String msg)
        {
            // The form is returned undisposed after ShowDialog, so the caller reads its result and
            // is responsible for disposing it.
            ConformMsgForm2 conformForm = new ConformMsgForm2(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);

            conformForm.ShowDialog();
            
            return conformForm;
        }

        public ConformMsgForm2 showSystemCheckMsgBox2(System.Windows.Forms.IWin32Window owner, String msg)
        {
            // Owner-bound variant of showSystemCheckMsgBox2; the returned form likewise stays with
            // the caller.
            ConformMsgForm2 conformForm = new ConformMsgForm2(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);

            conformForm.ShowDialog(owner);

            return conformForm;
        }

        public int showSystemCheckMsgBox3(System.Windows.Forms.IWin32Window owner, String msg, String action1, String action2, String action3)
        {
            ConformMsgForm3 conformForm = new ConformMsgForm3(this);
            conformForm.setMsg(getResString("SystemMsg_Title"), msg);
            // The three labels are assigned in order to the form's buttons; the returned
            // actionType is whatever value the form recorded for the chosen action.
            conformForm.setButtonMsg(action1, action2, action3);

            conformForm.ShowDialog(owner);

            return conformForm.actionType;
        }


        /// exceptionMsgBox
        public void showExceptionMsgBox(Exception ex)
        {
            // Shows the exception modally with no owner and disposes the form once it closes;
            // nothing is returned.
            ExceptionMsgForm msgForm = new ExceptionMsgForm(this);
            msgForm.setMsg(ex);
            msgForm.ShowDialog();
            msgForm.Dispose();
        }

        public void showExceptionMsgBox(String errorMsg, Exception ex)
        {
            // Adds a caller message shown alongside the exception.
            ExceptionMsgForm msgForm = new ExceptionMsgForm(this);
            msgForm.setMsg(errorMsg, ex);
            msgForm.ShowDialog();
            msgForm.Dispose();
        }

        public void showExceptionMsgBox(System.Windows.Forms.IWin32Window owner, Exception ex)
        {
            ExceptionMsgForm msgForm = new ExceptionMsgForm(this);
            msgForm.setMsg(ex);
            msgForm.ShowDialog(owner);
            msgForm.Dispose();
        }

        public void showExceptionMsgBox(System.Windows.Forms.IWin32Window owner, String errorMsg, Exception ex)
        {
            ExceptionMsgForm msgForm = new ExceptionMsgForm(this);
            msgForm.setMsg(errorMsg, ex);
            msgForm.ShowDialog(owner);
            msgForm.Dispose();
        }


        /// <summary>
        /// Variant that returns the form's isOK flag, read after Dispose, so callers can branch on
        /// the user's answer.
        /// </summary>
        public bool showExceptionMsgBox2(Exception ex)
        {
            ExceptionMsgForm2 msgForm = new ExceptionMsgForm2(this);
            msgForm.setMsg(ex);
            msgForm.ShowDialog();
            msgForm.Dispose();

            return msgForm.isOK;
        }

        public bool showExceptionMsgBox2(String errorMsg, Exception ex)
        {
            ExceptionMsgForm2 msgForm = new ExceptionMsgForm2(this);
            msgForm.setMsg(errorMsg, ex);
            msgForm.ShowDialog();
            msgForm.Dispose();

            return msgForm.isOK;
        }

        public bool showExceptionMsgBox2(System.Windows.Forms.IWin32Window owner, Exception ex)
        {
            ExceptionMsgForm2 msgForm = new ExceptionMsgForm2(this);
            msgForm.setMsg(ex);
            msgForm.ShowDialog(owner);
            msgForm.Dispose();

            return msgForm.isOK;
        }

        public bool showExceptionMsgBox2(System.Windows.Forms.IWin32Window owner, String errorMsg, Exception ex)
        {
            ExceptionMsgForm2 msgForm = new ExceptionMsgForm2(this);
            msgForm.setMsg(errorMsg, ex);
            msgForm.ShowDialog(owner);
            msgForm.Dispose();

            return msgForm.isOK;
        }

        /// formCommonMsgBox
        public void showSystemMsgBox(String msg)
        {
            // Defaults to the Hand icon and, through the next overloads, the SystemMsg_Title
            // resource as title.
            showSystemMsgBox(msg, MessageBoxIcon.Hand);
        }
        public void showSystemMsgBox(String title, String msg)
        {
            showSystemMsgBox(title, msg, MessageBoxIcon.Hand);
        }
        public void showSystemMsgBox(String msg, MessageBoxIcon icon)
        {
            showSystemMsgBox(getResString("SystemMsg_Title"), msg, icon);
        }

        public void showSystemMsgBox(String title, String msg, MessageBoxIcon icon)
        {
            // The title and message are set, and the dialog runs modally with no owner and is
            // disposed after it closes.
            InfoMsgForm msgForm = new InfoMsgForm(this);
            msgForm.setMsg(title, msg);
            msgForm.ShowDialog();
            msgForm.Dispose();
        }

        public void showSystemMsgBox(System.Windows.Forms.IWin32Window owner, String msg)
        {
            showSystemMsgBox(owner, msg, MessageBoxIcon.Hand);
        }

        public void showSystemMsgBox(System.Windows.Forms.IWin32Window owner, String msg, MessageBoxIcon icon)
        {
            // Owner-bound variant: the title always comes from the SystemMsg_Title resource, and
            // TopMost is set false before the dialog is shown modal to the owner.
            InfoMsgForm msgForm = new InfoMsgForm(this);
            msgForm.setMsg(getResString("SystemMsg_Title"), msg);
            msgForm.TopMost = false;
            msgForm.ShowDialog(owner);
            msgForm.Dispose();
        }


        /// <summary>
        /// Returns whether the user ticked the form's dontShowAgain option, not whether they
        /// confirmed.
        /// </summary>
        public bool showSystemMsgBox2(String msg)
        {
            return showSystemMsgBox2(msg, MessageBoxIcon.Hand);
        }

        public bool showSystemMsgBox2(String msg, MessageBoxIcon icon)
        {
            InfoMsgForm2 msgForm = new InfoMsgForm2(this);
            msgForm.setMsg(getResString("SystemMsg_Title"), msg);
            msgForm.ShowDialog();

            // The flag is copied before Dispose and returned afterwards.
            bool b = msgForm.dontShowAgain;
            
            msgForm.Dispose();

            return b;
        }

        public bool showSystemMsgBox2(System.Windows.Forms.IWin32Window owner, String msg)
        {
            return showSystemMsgBox2(owner, msg, MessageBoxIcon.Hand);
        }

        public bool showSystemMsgBox2(System.Windows.Forms.IWin32Window owner, String msg, MessageBoxIcon icon)
        {
            InfoMsgForm2 msgForm = new InfoMsgForm2(this);
            msgForm.setMsg(getResString("SystemMsg_Title"), msg);
            // As in the owner-bound showSystemMsgBox, TopMost is cleared before showing against
            // the owner.
            msgForm.TopMost = false;
            msgForm.ShowDialog(owner);

            bool b = msgForm.dontShowAgain;
                        
            msgForm.Dispose();

            return b;
        }


        /// <summary>
        /// Shows a short message with a separate detail text in one modal form, disposed after it
        /// closes.
        /// </summary>
        public void showTextMsgBox(String msg, String detailMsg)
        {
            TextMsgForm msgForm = new TextMsgForm(this);
            msgForm.setMsg(msg, detailMsg);
            msgForm.ShowDialog();
            msgForm.Dispose();
        }

        public void showTextMsgBox(System.Windows.Forms.IWin32Window owner, String msg, String detailMsg)
        {
            TextMsgForm msgForm = new TextMsgForm(this);
            msgForm.setMsg(msg, detailMsg);
            msgForm.ShowDialog(owner);
            msgForm.Dispose();
        }

        /// formCommonWaitingForm
        public WaitingForm showWaitingForm(String msg)
        {
            // Ownerless and untitled; all overloads end in the four-argument version.
            return showWaitingForm(null, null, msg);
        }

        public WaitingForm showWaitingForm(String titleTag, String msg)
        {
            return showWaitingForm(null, titleTag, msg);
        }

        public WaitingForm showWaitingForm(System.Windows.Forms.IWin32Window owner, String msg)
        {
            return showWaitingForm(owner, null, msg);
        }

        /// <summary>
        /// Always calls setWorkingUI and always returns a new form, but the form is only configured
        /// and shown when the owner's working-dialog flag is on. Every call must be paired with
        /// closeWaitingForm on the returned object so setWorkedUI runs and the form is disposed. A
        /// null titleTag or owner simply leaves that setting untouched.
        /// </summary>
        public WaitingForm showWaitingForm(System.Windows.Forms.IWin32Window owner, String titleTag, String msg)
        {
            formOwner.setWorkingUI();

            WaitingForm wf = new WaitingForm(this);
            if (formOwner.isShowWorkingDialog())
            {
                if (titleTag != null)
                {
                    wf.setTitleTag(titleTag);
                }
                wf.setMsg( msg );

                if (owner != null)
                {
                    wf.setOwner(owner);
                }
                wf.ShowWatingForm();
            }
            return wf;
        }

        /// <summary>
        /// Counterpart of showWaitingForm. It restores the owner's UI state first, closes the form
        /// only when the working-dialog flag is on (read again now), and then disposes it,
        /// discarding any exception from Dispose.
        /// </summary>
        public void closeWaitingForm(WaitingForm wf)
        {
            formOwner.setWorkedUI();

            if (formOwner.isShowWorkingDialog())
            {
                wf.CloseWaitingForm();
            }
            try 
            {
                wf.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// formCommonWaitingForm
        public WaitingCancelForm showWaitingCancelForm(String msg)
        {
            return showWaitingCancelForm(null, null,msg);
        }

        public WaitingCancelForm showWaitingCancelForm(String titleTag, String msg)
        {
            return showWaitingCancelForm(null, titleTag, msg);
        }

        public WaitingCancelForm showWaitingCancelForm(System.Windows.Forms.IWin32Window owner, String msg)
        {
            return showWaitingCancelForm(owner, null, msg);
        }

        /// <summary>
        /// Same flow as showWaitingForm but builds a WaitingCancelForm; pair it with
        /// closeWaitingCancelForm.
        /// </summary>
        public WaitingCancelForm showWaitingCancelForm(System.Windows.Forms.IWin32Window owner, String titleTag, String msg)
        {
            formOwner.setWorkingUI();

            WaitingCancelForm wf = new WaitingCancelForm(this);
            if (formOwner.isShowWorkingDialog())
            {
                if (titleTag != null)
                {
                    wf.setTitleTag(titleTag);
                }
                wf.setMsg(msg);

                if (owner != null)
                {
                    wf.setOwner(owner);
                }
                wf.ShowWatingForm();
            }
            return wf;
        }

        public void closeWaitingCancelForm(WaitingCancelForm wf)
        {
            // Counterpart of showWaitingCancelForm: it restores the UI state, closes the form when
            // the flag is on and disposes it, ignoring any exception from Dispose.
            formOwner.setWorkedUI();
            if (formOwner.isShowWorkingDialog())
            {
                wf.CloseWaitingForm();
            }
            try { wf.Dispose(); } catch (Exception) { }
        }

        /// language change
        List<ILanguageForm> langUIList = new List<ILanguageForm>();
        /// <summary>
        /// Runs for each registered form in list order: it hides the form, calls changeLanguage,
        /// and in finally shows it again. Every form therefore ends visible, even one that was
        /// hidden before or whose change threw, and a failure in one form is logged without
        /// stopping the others.
        /// </summary>
        public void changeLangUI(CultureInfo info)
        {
            foreach ( ILanguageForm f in langUIList)
            {
                try
                {
                    f.setVisible(false);
                    f.changeLanguage(info);
                }
                catch (Exception e)
                {
                    logException(e);
                }
                finally {
                    f.setVisible(true);
                }
            }
        }

        /// <summary>
        /// Forms must register here to be updated on language change; adding the same form twice
        /// makes it update twice.
        /// </summary>
        public void putToLangUIList(ILanguageForm form)
        {
            langUIList.Add(form);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing if the form is absent.
        /// </summary>
        public void removeFromLangUIList(ILanguageForm form)
        {
            langUIList.Remove(form);
        }
        
        //---------------------------------------------------------------------------
        public Thread newThread(ThreadStart ts)
        {
            // Both the formatting culture and the UI resource culture of the new thread come from
            // the owner's current culture, so resources load in the chosen language; the thread is
            // returned unstarted.
            return new Thread(ts) { CurrentCulture = formOwner.getCurrentCultureInfo(), CurrentUICulture = formOwner.getCurrentCultureInfo() };
        }

        //---------------------------------------------------------------------------
        //global function for change visible resource
        public void ApplyResouce(IContainer c, System.ComponentModel.ComponentResourceManager resources)
        {
            // Only ToolStrip components in the container are handled; every other component is
            // skipped, and a null container is ignored.
            if (c == null) return;

            foreach (Component component in c.Components) {               
                if (component is ToolStrip)
                {
                    ApplyResouce(component as ToolStrip, resources);
                }
            }
        }

        /// <summary>
        /// Applies resources to every child by its Name, then descends. A ToolStrip child also gets
        /// its items handled by the ToolStrip overload, since its entries are items, not controls.
        /// The control passed in is not applied itself, only its descendants, and DataGridView
        /// columns need the separate overload.
        /// </summary>
        public void ApplyResouce(Control control, System.ComponentModel.ComponentResourceManager resources)
        {
            if (control == null) return;

            foreach (Control child in control.Controls)
            {
                resources.ApplyResources( child, child.Name);
                
                if (child is ToolStrip)
                {
                    ApplyResouce(child as ToolStrip, resources);
                }
                else
                {
                    ApplyResouce(child, resources);
                }
            }
        }

        /// <summary>
        /// Walks the top-level items; each item handles its own drop-down children.
        /// </summary>
        public void ApplyResouce(ToolStrip toolstrip, System.ComponentModel.ComponentResourceManager resources)
        {
            if (toolstrip == null) return;

            if (toolstrip.Items.Count > 0)
            {
                foreach (ToolStripItem item in toolstrip.Items)
                {
                    ApplyResouce(item, resources);
                }
            }
        }

        /// <summary>
        /// Applies the item's own resources by Name, then recurses into drop-down children, so
        /// nested menus of any depth get updated.
        /// </summary>
        public void ApplyResouce(ToolStripItem item, System.ComponentModel.ComponentResourceManager resources)
        {
            if (item == null) return;

            resources.ApplyResources(item, item.Name);

            if (item is ToolStripDropDownItem)
            {
                ToolStripDropDownItem dropitem = item as ToolStripDropDownItem;

                if (dropitem.DropDownItems.Count > 0)
                {
                    foreach (ToolStripItem subitem in dropitem.DropDownItems)
                    {
                        ApplyResouce(subitem, resources);
                    }
                }
            }
        }

        /// <summary>
        /// Each column is applied by its Name; the grid itself is handled only when reached as a
        /// child in the Control overload.
        /// </summary>
        public void ApplyResouce(DataGridView dgv, System.ComponentModel.ComponentResourceManager resources)
        {
            if (dgv == null) return;

            if( dgv.ColumnCount > 0)
            {
                foreach( DataGridViewColumn col in dgv.Columns)
                {
                    resources.ApplyResources(col, col.Name);
                }
            }
        }

        
        // -----------------------------------------------------------------------
        // right to left
        // -----------------------------------------------------------------------
        public void RTLComponent(System.Windows.Forms.Control control)
        {
            // Picks one overload by runtime type; ObjectListView is tested before ListView so the
            // more specific overload wins. The cast gives the argument its static type, so the
            // matching overload is called, not this method again.
            if (control is Form)
            {
                RTLComponent(control as Form);
            }
            else if(control is ObjectListView)
            {
                RTLComponent(control as ObjectListView);
            }
            else if(control is ListView)
            {
                RTLComponent(control as ListView);
            }
            else if(control is TreeView)
            {
                RTLComponent(control as TreeView);
            }
            else if(control is ContextMenuStrip)
            {
                RTLComponent(control as ContextMenuStrip);
            }
            else if(control is TabControl)
            {
                RTLComponent(control as TabControl);
            }
            else if(control is GroupBox)
            {
                RTLComponent(control as GroupBox);
            }
            else if (control is Panel)
            {
                RTLComponent(control as Panel);
            }

            // After the type-specific step, every control recurses into its children. Children of
            // a GroupBox or Panel are therefore visited again after being mirrored, and each
            // reached child of a listed type gets its own setting.
            foreach (Control child in control.Controls)
            {
                RTLComponent(child);
            }
        }

        public void RTLComponent(Form form)
        {
            // RightToLeft and RightToLeftLayout are set together; in Windows Forms the layout flag
            // mirrors only when RightToLeft is Yes.
            if (formOwner.isRightToLeft())
            {
                form.RightToLeft = RightToLeft.Yes;
                form.RightToLeftLayout = true;
            }
            else
            {
                form.RightToLeft = RightToLeft.No;
                form.RightToLeftLayout = false;
            }
        }

        /// <summary>
        /// Same pair of settings as for Form, applied to the ObjectListView.
        /// </summary>
        public void RTLComponent(ObjectListView objListView)
        {
            if (formOwner.isRightToLeft())
            {
                objListView.RightToLeft = RightToLeft.Yes;
                objListView.RightToLeftLayout = true;
            }
            else
            {
                objListView.RightToLeft = RightToLeft.No;
                objListView.RightToLeftLayout = false;
            }
        }

        public void RTLComponent(ListView listView)
        {
            if (formOwner.isRightToLeft())
            {
                listView.RightToLeft = RightToLeft.Yes;
                listView.RightToLeftLayout = true;
            }
            else
            {
                listView.RightToLeft = RightToLeft.No;
                listView.RightToLeftLayout = false;
            }
        }

        public void RTLComponent(TreeView treeView)
        {
            if (formOwner.isRightToLeft())
            {
                treeView.RightToLeft = RightToLeft.Yes;
                treeView.RightToLeftLayout = true;
            }
            else
            {
                treeView.RightToLeft = RightToLeft.No;
                treeView.RightToLeftLayout = false;
            }
        }

        /// <summary>
        /// Only RightToLeft is set for a context menu; no layout flag is touched here.
        /// </summary>
        public void RTLComponent(System.Windows.Forms.ContextMenuStrip ms)
        {
            if (formOwner.isRightToLeft())
            {
                ms.RightToLeft = RightToLeft.Yes;
            }
            else
            {
                ms.RightToLeft = RightToLeft.No;
            }
        }

        /// <summary>
        /// Same pair of settings as for Form, applied to the tab control.
        /// </summary>
        public void RTLComponent(TabControl listView)
        {
            if (formOwner.isRightToLeft())
            {
                listView.RightToLeft = RightToLeft.Yes;
                listView.RightToLeftLayout = true;
            }
            else
            {
                listView.RightToLeft = RightToLeft.No;
                listView.RightToLeftLayout = false;
            }
        }

        /// <summary>
        /// Mirrors children by hand. Undocked controls move to X = width − childWidth − X (for
        /// example 300 − 80 − 20 = 200), and Left and Right docks swap. Running it twice restores
        /// the original positions, since the formula is its own inverse, so call it once per
        /// switch. Errors for single children are ignored so the rest still move.
        /// </summary>
        public void RTLComponent(System.Windows.Forms.GroupBox groupBox)
        {
            if (formOwner.isRightToLeft())
            {
                foreach (Control ctrl in groupBox.Controls)
                {
                    try
                    {
                        ctrl.RightToLeft = RightToLeft.Yes;

                        if ( ctrl.Dock == DockStyle.None)
                        {
                            ctrl.Location = new Point(groupBox.Size.Width - ctrl.Size.Width - ctrl.Location.X, ctrl.Location.Y);
                        }
                        else if (ctrl.Dock == DockStyle.Left)
                        {
                            ctrl.Dock = DockStyle.Right;
                        }
                        else if (ctrl.Dock == DockStyle.Right)
                        {
                            ctrl.Dock = DockStyle.Left;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // Turning right-to-left off only sets children back to Inherit; locations and dock
                // sides changed by an earlier mirroring stay as they are.
                foreach (Control ctrl in groupBox.Controls)
                {
                    try
                    {
                        ctrl.RightToLeft = RightToLeft.Inherit;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Same mirroring as the GroupBox overload, applied to any Panel. In Windows Forms that
        /// includes TabPage and other Panel-derived containers reached through the dispatcher.
        /// </summary>
        public void RTLComponent(System.Windows.Forms.Panel groupBox)
        {

            if (formOwner.isRightToLeft())
            {
                foreach (Control ctrl in groupBox.Controls)
                {
                    try
                    {
                        ctrl.RightToLeft = RightToLeft.Yes;

                        if (ctrl.Dock == DockStyle.None)
                        {
                            ctrl.Location = new Point(groupBox.Size.Width - ctrl.Size.Width - ctrl.Location.X, ctrl.Location.Y);
                        }
                        else if (ctrl.Dock == DockStyle.Left)
                        {
                            ctrl.Dock = DockStyle.Right;
                        }
                        else if (ctrl.Dock == DockStyle.Right)
                        {
                            ctrl.Dock = DockStyle.Left;
                        }
                    }
                    catch { }
                }
            }
            else
            {
                foreach (Control ctrl in groupBox.Controls)
                {
                    try
                    {
                        ctrl.RightToLeft = RightToLeft.Inherit;
                    }
                    catch { }
                }
            }
        }
    }

}
