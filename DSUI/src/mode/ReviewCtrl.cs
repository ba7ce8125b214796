/*
 * Manages the review job checklist: each fetch posts GetChecklistAPI, parses the reply into
 * jobList and flattens it into jobDataList, which is the list the query form's list view is bound
 * to. Menu items are hidden at startup and shown after an online login. Manual and automatic
 * reloads both clear and refill the shared jobDataList, so they take reloadLock to keep from
 * interleaving. Batch approve or reject runs on a worker thread, posts one JSON array for all
 * selected jobs, reports the result and then reloads. Double click and the web action open
 * LoginServlet URLs built from the session's Windows login name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ClientStub_CSharp.com.lanmeno.clientstub.manager;
using DSLib.com.lanmeno.dslib.form;
using DSUI.com.lanmeno.dsclient.ui.form.review;
using DSUI.com.lanmeno.dsclient.ui.mode.data.review;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSShared.com.lanmeno.dsclient.util;
using Newtonsoft.Json;
using DSDeployShared.com.lanmeno.dsclient;


namespace DSUI.com.lanmeno.dsclient.ui.mode {
    public class ReviewCtrl : DSUI.com.lanmeno.dsclient.ui.mode.online.OnlineMC_ReviewCtrl.OnlineReviewCtrl {

        /// <summary>
        /// Serializes reloadList and autoReloadList, which both clear jobDataList and rebuild the
        /// view.
        /// </summary>
        private Object reloadLock = new Object();
        /// <summary>
        /// Last parsed server result; null before any fetch, after logout and right after the form
        /// opens, in which case online_hasJobCount reports 0 and the next auto reload treats any
        /// result as a change.
        /// </summary>
        public JobDataList jobList = null;
        /// <summary>
        /// Created by online_jobListQuery and handed to the list view with SetObjects, so reloads
        /// refill this same instance in place; it stays null until the form has been opened once,
        /// so the reload methods depend on that call having run first.
        /// </summary>
        public List<JobData> jobDataList = null;
        
        /// <summary>
        /// Hides the review and job list menu items and their separator; online_setLoginSuccessUI
        /// shows them again.
        /// </summary>
        public static void initUI() {
            Form1 mainForm = GUICtrl.getInstance().mainForm;

            mainForm.reviewMI.Visible = false;
            mainForm.jobListMI.Visible = false;

            mainForm.toolStripSeparator2.Visible = false;
        }

        public void setLogoutSuccessUI() {
        }
        public void offline_setLoginSuccessUI() {
        }
        public void offline_initLoginInfo() {
        }
        public void online_setLoginSuccessUI() {
            Form1 mainForm = GUICtrl.getInstance().mainForm;

            mainForm.reviewMI.Visible = true;
            mainForm.jobListMI.Visible = true;

            mainForm.toolStripSeparator2.Visible = true;
        }
        /// <summary>
        /// Fetches the checklist at login so the job count is known before the form is opened; any
        /// failure is only logged and leaves jobList as it was.
        /// </summary>
        public void online_initLoginInfo() {
            try {
                GetChecklistAPI req = new GetChecklistAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, GUICtrl.getInstance().netCtrl.getClientInfo());
                req.doPost();
                
                jobList =  JobDataList.ParseJsonString(req.jsonStr);

            } catch (Exception e) {
                Logger.getInstance().logException(e);
            }
        }
        /// <summary>
        /// Returns the value of hasJobs directly as the count, and 0 while nothing has been
        /// fetched.
        /// </summary>
        public int online_hasJobCount() {
            if (jobList == null)
                return 0;
            

            return jobList.hasJobs();
        }
        public void online_setLogoutSuccessUI() {
            jobList = null;
        }



        /// <summary>
        /// Only one query form exists at a time; a second call while it is open returns at once.
        /// The form opens with an empty bound list.
        /// </summary>
        public void online_jobListQuery() {
            if (GUICtrl.getInstance().queryJobListForm != null)
                return;

            jobList = null;
            jobDataList = new List<JobData>();

            GUICtrl.getInstance().queryJobListForm = new QueryJobListForm();
            QueryJobListForm form = GUICtrl.getInstance().queryJobListForm;

            form.setReviewCtrl(this);
            form.fileListView.SetObjects(jobDataList);
            form.fileListView.BuildList(true);

            GUICtrl.getInstance().dsFormLib.showForm(form, null);
        }
        /// <summary>
        /// Shows a waiting form, empties the view so stale rows vanish during the fetch, then
        /// refills jobDataList from the server. On a fetch error it closes the waiting form,
        /// re-enables the reload button, logs, shows the error and returns early, which releases
        /// the lock and skips the notify icon update.
        /// </summary>
        public void online_jobListQuery_reloadList() {
            lock (reloadLock) {
                QueryJobListForm form = GUICtrl.getInstance().queryJobListForm;
                DSLib.com.lanmeno.dslib.form.WaitingForm waitForm = GUICtrl.getInstance().showWaitingForm(form, GUICtrl.getInstance().getResString("InfoMsg_ReviewCtrl_Msg1"));

                try {
                    jobDataList.Clear();
                    form.fileListView.BuildList(false);

                    try {
                        GetChecklistAPI req = new GetChecklistAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, GUICtrl.getInstance().netCtrl.getClientInfo());
                        req.doPost();

                        jobList = JobDataList.ParseJsonString(req.jsonStr);

                        jobList.getJobDataList(jobDataList);

                    } catch (Exception e) {
                        GUICtrl.getInstance().closeWaitingForm(waitForm);
                        form.reloadJB.Enabled = true;

                        Logger.getInstance().logException(e);
                        try {
                            GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(form, e);
                        } catch (Exception) { }
                        return;
                    }

                    // Rebuilds the view again now that jobDataList holds the new rows.
                    form.fileListView.BuildList(false);
                } catch (Exception e) {
                    Logger.getInstance().logException(e);
                }
                // Reached after a normal fetch or after the outer catch, so the waiting form is
                // closed and reload re-enabled in both cases.
                GUICtrl.getInstance().closeWaitingForm(waitForm);
                form.reloadJB.Enabled = true;
            }
            // Runs outside the lock, after jobList has been replaced.
            GUICtrl.getInstance().setNotifyIconIcon();
        }

        /// <summary>
        /// Silent variant with no waiting form or messages: it fetches into a separate newJobList
        /// and keeps the current rows when nothing changed. Every exception is swallowed, and both
        /// that path and the unchanged path return before the notify icon is updated.
        /// </summary>
        public void online_jobListQuery_autoReloadList() {
            lock (reloadLock) {
                QueryJobListForm form = GUICtrl.getInstance().queryJobListForm;

                try {
                    GetChecklistAPI req = new GetChecklistAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, GUICtrl.getInstance().netCtrl.getClientInfo());
                    req.doPost();

                    JobDataList newJobList = JobDataList.ParseJsonString(req.jsonStr);

                    // A null jobList always counts as changed, so the first auto reload after
                    // opening the form or after logout fills the list.
                    if (jobList != null && !jobList.isChange(newJobList))
                        return;

                    jobList = newJobList;

                    jobDataList.Clear();
                    jobList.getJobDataList(jobDataList);
                    form.fileListView.BuildList(true);
                } catch (Exception) {
                    return;
                }
            }
            
            GUICtrl.getInstance().setNotifyIconIcon();
        }

        /// <summary>
        /// Disables the form on the calling thread, then hands the work to a new thread with the
        /// approve flag boxed as the thread argument.
        /// </summary>
        public void online_jobListQuery_ReviewMultiForm(bool approve) {
            GUICtrl.getInstance().queryJobListForm.enableForm(false);
            GUICtrl.getInstance().newThread(new ParameterizedThreadStart(online_jobListQuery_ReviewMultiForm_Run)).Start(approve);
        }
        /// <summary>
        /// Copies the selection, builds one JSON entry per job and sends them all in a single
        /// ReviewMultiFormsAPI post. The finally block re-enables the form on every path, including
        /// the early return after an error.
        /// </summary>
        protected void online_jobListQuery_ReviewMultiForm_Run(Object obj) {
             QueryJobListForm form = GUICtrl.getInstance().queryJobListForm;

            try {
                bool approve = (bool) obj;
                List<JobData> seleted_jobDataList = new List<JobData>();

                // Copies SelectedObjects into a separate list before the network call.
                foreach (JobData jobData in form.fileListView.SelectedObjects)
                    seleted_jobDataList.Add(jobData);

                int retCode = 0;
                DSLib.com.lanmeno.dslib.form.WaitingForm waitForm = GUICtrl.getInstance().showWaitingForm(form, GUICtrl.getInstance().getResString("InfoMsg_ReviewCtrl_Msg2"));
                try {
                    List<ReviewMultiFormsJsonObj> reviewMultiFormsJsonObjList = new List<ReviewMultiFormsJsonObj>();

                    foreach (JobData jobData in seleted_jobDataList) {
                        ReviewMultiFormsJsonObj obj1 = new ReviewMultiFormsJsonObj();
                        obj1.taskID = jobData.m_TaskID;
                        obj1.actionType = approve ? "approve" : "reject";
                        obj1.operationType = jobData.m_OperationType;

                        reviewMultiFormsJsonObjList.Add(obj1);
                    }


                    // For example, approving two selected jobs yields a JSON array of two objects,
                    // each with its own taskID and operationType and actionType "approve".
                    String jsonStr = JsonConvert.SerializeObject(reviewMultiFormsJsonObjList);
                    ReviewMultiFormsAPI req = new ReviewMultiFormsAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, GUICtrl.getInstance().netCtrl.getClientInfo(), jsonStr);
                    req.doPost();

                    retCode = req.retCode;

                } catch (Exception e) {
                    // On failure the error is shown and the method returns without reloading,
                    // leaving the list as it was.
                    GUICtrl.getInstance().closeWaitingForm(waitForm);

                    GUICtrl.getInstance().dsFormLib.showExceptionMsgBox(form, e);
                    return;
                }
                GUICtrl.getInstance().closeWaitingForm(waitForm);

                // Only retCode 1 shows the success message; any other value shows the second
                // message.
                if (retCode == 1)
                    GUICtrl.getInstance().showSystemMsgBox(form, GUICtrl.getInstance().getResString("InfoMsg_ReviewCtrl_Msg3"));
                else 
                    GUICtrl.getInstance().showSystemMsgBox(form, GUICtrl.getInstance().getResString("InfoMsg_ReviewCtrl_Msg4"));

                // Reloads on this worker thread, taking reloadLock like the other reload paths.
                online_jobListQuery_reloadList();
            } finally {
                form.enableForm(true);
            }
        }

        /// <summary>
        /// Builds a LoginServlet URL with the session's Windows login name, the job's redirect tag
        /// and its task ID, then opens it with browseURLByDLPBrowse.
        /// </summary>
        public void online_jobListQuery_double_click(JobData jobData) {
            QueryJobListForm form = GUICtrl.getInstance().queryJobListForm;

            String urlStr =  String.Format("{0}LoginServlet?_UserID={1}&_UserType=1&_UserPassword=YOUR_SERVLET_PASSWORD&_RedirectPageTag={2}&TaskID={3}&ActionItem=", GUICtrl.getInstance().netCtrl.getServletUrl(), GUICtrl.getInstance().netCtrl.sessionData.winLoginName, jobData.m_RedirectTag, jobData.m_TaskID);

            GUICtrl.getInstance().browseURLByDLPBrowse(urlStr);
        }
        /// <summary>
        /// Same servlet URL as the double-click handler but with empty redirect tag and task ID, so
        /// no particular job is targeted.
        /// </summary>
        public void online_jobListQuery_web() {
            QueryJobListForm form = GUICtrl.getInstance().queryJobListForm;

            String urlStr =  String.Format("{0}LoginServlet?_UserID={1}&_UserType=1&_UserPassword=YOUR_SERVLET_PASSWORD&_RedirectPageTag=&TaskID=&ActionItem=", GUICtrl.getInstance().netCtrl.getServletUrl(), GUICtrl.getInstance().netCtrl.sessionData.winLoginName);

            GUICtrl.getInstance().browseURLByDLPBrowse(urlStr);
        }

        /// <summary>
        /// With the form open, delegates to its autoReload; otherwise it only refreshes jobList so
        /// the job count stays current, logging any failure.
        /// </summary>
        public void online_jobListQuery_TriggerReload() {
            if (GUICtrl.getInstance().queryJobListForm != null) {
                GUICtrl.getInstance().queryJobListForm.autoReload();
                return;
            }
            
            try {
                GetChecklistAPI req = new GetChecklistAPI(GUICtrl.getInstance().netCtrl.serverIP, GUICtrl.getInstance().netCtrl.serverPort, GUICtrl.getInstance().netCtrl.webPath, GUICtrl.getInstance().netCtrl.getClientInfo());
                req.doPost();

                jobList =  JobDataList.ParseJsonString(req.jsonStr);
            } catch (Exception e) {
                Logger.getInstance().logException(e);
            }
        }
        public void online_jobListQuery_TriggerShow() {
            GUICtrl.getInstance().menuJobList();
        }
    }
}
