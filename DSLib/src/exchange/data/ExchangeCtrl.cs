/*
 * Drives two dialogs that share one owner and one library. The exchange dialog converts each
 * listed file using the limits entered on the form. The request dialog uploads each listed file
 * and then submits a distribution request through the owner. Each dialog is created once and only
 * brought forward while it is open, and opening it creates a new item list for its file view.
 * Batch runs reset the items, show a cancellable waiting form, process items in list order,
 * rebuild the view and report counts. On the request side, uploadID is cleared when the dialog
 * opens, set by the first upload that returns one, and then reused by later uploads and by the
 * final request.
 */
using DSLib.com.lanmeno.dslib.form.common;
using DSLib.com.lanmeno.dslib.form.common.data;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.util;
using System;
using System.Collections.Generic;

namespace DSLib.com.lanmeno.dslib.form.exchange.data
{
    public class ExchangeCtrl
    {
        /// <summary>
        /// Library used for creating forms, resource strings and message boxes; set once in the
        /// constructor.
        /// </summary>
        DSFormLib dsLib;

        public IExchangeFormOwner exchangeOwner;
        public ExchangeForm exchangeForm;
        /// <summary>
        /// Items of the exchange dialog; replaced with a new list each time the dialog opens and
        /// dropped on logout. Every item is treated as ExchangeFile.
        /// </summary>
        public List<IData> exchangeList;


        //  Exchange for To FreeViewer
        public string uploadID;
        public RequestExchangeForm requestForm;
        /// <summary>
        /// Items of the request dialog; every item is treated as RequestExchangeFile.
        /// </summary>
        public List<IData> requestList;

        public ExchangeCtrl( DSFormLib lib, IExchangeFormOwner eo )
        {
            this.dsLib = lib;
            this.exchangeOwner = eo;
        }

        /// <summary>
        /// Only the exchange dialog is closed and its list dropped; requestForm, requestList and
        /// uploadID are left as they are.
        /// </summary>
        public void setLogoutSuccessUI()
        {
            if( exchangeForm != null )
            {
                exchangeForm.Close();
                exchangeForm = null;
            }
            if( exchangeList != null )
            {
                exchangeList = null;
            }
        }

        public bool online_exchangeDo_hasWorkingForm()
        {
            if( exchangeForm != null )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when at least one item is still in State_Init; a null or empty list means there is
        /// nothing to do.
        /// </summary>
        public bool online_exchangeDo_hasJob()
        {
            if( exchangeList == null || exchangeList.Count == 0 )
            {
                return false;
            }
            foreach( IData each in exchangeList )
            {
                ExchangeFile one = ( ExchangeFile ) each;
                if( one.state == ExchangeFile.State_Init )
                {
                    return true;
                }
            }
            return false;
        }

        public void online_exchangeDo()
        {
            // Calling again while the dialog exists only activates it, so the current list and its
            // states are kept.
            if( exchangeForm != null )
            {
                exchangeForm.Activate();
                return;
            }

            this.exchangeList = new List<IData>();
            // initBeforeShowForm runs before the form is created; the form then receives this
            // controller and the library before its file view is bound to the new list.
            exchangeOwner.initBeforeShowForm();
            exchangeForm = new ExchangeForm();
            exchangeForm.setExchangeCtrl( this );
            exchangeForm.initForm( dsLib );
            exchangeForm.fileSelectPanel1.fileListView.SetObjects( exchangeList );
            exchangeForm.fileSelectPanel1.fileListView.BuildList( true );
            dsLib.showForm( exchangeForm );
        }

        /// <summary>
        /// Keeps the decrypt button disabled for the whole batch; the result of convert is not used
        /// here.
        /// </summary>
        public void online_exchangeDo_convert_Void()
        {
            exchangeForm.disableDecryptButton();

            this.online_exchangeDo_convert();

            exchangeForm.enableDecryptButton();
        }

        /// <summary>
        /// Returns true only when every listed file converted; any error, or any file left
        /// unprocessed after a cancel, gives false. Example: with 10 items, a cancel after 6
        /// successes and 1 error leaves 10 - 6 - 1 = 3 unprocessed, so the cancel message reports
        /// 6, 1 and 3 and the result is false.
        /// </summary>
        public bool online_exchangeDo_convert()
        {
            long startTime = exchangeForm.datePanel1.getStartTimeLong();
            long endTime = exchangeForm.datePanel1.getEndTimeLong();

            ExchangeLimitPanel_DataModel limit = exchangeForm.exchangeLimitPanel1.getInputData();

            int openTimes = limit.openTimes;
            string mac = limit.mac;
            string pass = limit.password;
            bool isSecuList = limit.isSecuList;

            bool isPrint = limit.isPrint;
            string wmTemplate = limit.wmTemplate;
            // Flag 4096 is always set and 512 is added when printing is allowed: isPrint true
            // gives 4608, false gives 4096.
            int acl = 4096 | ( isPrint ? 512 : 0 );
            string dstPath = exchangeForm.dstPathPanel21.getDstPath();
            // Checked before any item is reset, so rejecting a destination inside the vault leaves
            // the list and its states untouched.
            if( exchangeOwner.isInVault( dstPath ) )
            {
                dsLib.showSystemMsgBox( dsLib.getResString( "InfoMsg_ExchangeCtrl_Msg17" ) );
                return false;
            }

            string privateKey = exchangeOwner.getPrivateKey();

            // Items are reset so a repeated run processes them again, and the view is rebuilt so
            // the reset states show before work starts.
            foreach( ExchangeFile f in exchangeList )
            {
                f.resetToInit();
            }

            exchangeForm.fileSelectPanel1.fileListView.BuildList( true );
            var wcForm = dsLib.showWaitingCancelForm( exchangeForm, "" );

            int okCnt = 0;
            int errorCnt = 0;
            int i = 0;
            // checkForAll and isOverwrite are passed by ref to each file, so a choice made for one
            // file carries over to later files in this run; isCancel lets a file end the whole
            // batch.
            bool isOverwrite = false;
            bool checkForAll = false;
            bool isCancel = false;
            foreach( var eachF in exchangeList )
            {
                if( wcForm.isCancel )
                {
                    break;
                }
                ExchangeFile f = ( ExchangeFile ) eachF;
                // i is 1-based and shown against the view's item count, e.g. 3 of 10.
                string msg = string.Format( dsLib.getResString( "InfoMsg_ExchangeCtrl_Msg1" ),
                    ++i, exchangeForm.fileSelectPanel1.fileListView.Items.Count, f.fileInfo.FullName );
                wcForm.setMsg( msg );
                f.setExchangeForm( this.exchangeForm );
                // The && short-circuits: an item that is not in State_Init after the reset is
                // counted as an error without exchangeFile being called.
                if( f.state == ExchangeFile.State_Init
                    && f.exchangeFile( startTime, endTime, openTimes, mac, pass, isSecuList, limit.secuFileList,
                        dstPath, privateKey, acl, wmTemplate,
                        wcForm, ref checkForAll, ref isOverwrite, ref isCancel ) )
                {
                    okCnt++;
                }
                else
                {
                    errorCnt++;
                }
                // Copying the file's cancel into wcForm makes isCancelByUser below report it the
                // same way as a cancel seen at the top of the loop.
                if( isCancel )
                {
                    wcForm.isCancel = true;
                    break;
                }
            }

            exchangeForm.fileSelectPanel1.fileListView.BuildList( true );
            // Read before the waiting form is closed; workTime is still read from it afterwards
            // for the debug line.
            bool isCancelByUser = wcForm.isCancel;
            dsLib.closeWaitingCancelForm( wcForm );

            // Runs after every batch, whether it was cancelled or not.
            exchangeOwner.triggerSyncLogToServer();

            if( isCancelByUser )
            {
                string msg = string.Format( dsLib.getResString( "InfoMsg_ExchangeCtrl_Msg2" ), okCnt, errorCnt, exchangeForm.fileSelectPanel1.fileListView.Items.Count - okCnt - errorCnt );
                exchangeOwner.debug( msg +   " [" + ( long ) wcForm.workTime.TotalMilliseconds + " ms]" );
                dsLib.showSystemMsgBox( exchangeForm, msg, System.Windows.Forms.MessageBoxIcon.Asterisk );
            }
            else
            {
                string msg = string.Format( dsLib.getResString( "InfoMsg_ExchangeCtrl_Msg3" ), okCnt, errorCnt );
                exchangeOwner.debug( msg + " [" + ( long ) wcForm.workTime.TotalMilliseconds + " ms]" );
                dsLib.showSystemMsgBox( exchangeForm, msg, System.Windows.Forms.MessageBoxIcon.Asterisk );
            }

            if( errorCnt > 0 || ( exchangeForm.fileSelectPanel1.fileListView.Items.Count - okCnt - errorCnt ) > 0 )
            {
                return false;
            }
            return true;
        }


        //  To FreeViewer
        public bool online_exchangeRequest_hasWorkingForm()
        {
            if( this.requestForm != null )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rule as online_exchangeDo_hasJob, applied to RequestExchangeFile items.
        /// </summary>
        public bool online_exchangeRequest_hasJob()
        {
            if( this.requestList == null || this.requestList.Count == 0 )
            {
                return false;
            }
            foreach( IData each in requestList )
            {
                RequestExchangeFile one = ( RequestExchangeFile ) each;
                if( one.state == RequestExchangeFile.State_Init )
                {
                    return true;
                }
            }
            return false;
        }

        public void online_exchangeRequest()
        {
            if( requestForm != null )
            {
                requestForm.Activate();
                return;
            }

            // Clearing uploadID makes the first upload in this dialog obtain a new identifier. It
            // is not cleared between upload runs in the same dialog, so a retry keeps using it.
            this.uploadID = null;
            this.requestList = new List<IData>();
            exchangeOwner.initBeforeShowForm();
            requestForm = new RequestExchangeForm();
            requestForm.setExchangeCtrl( this );
            requestForm.initForm( dsLib );
            requestForm.fileSelectPanel1.fileListView.SetObjects( requestList );
            requestForm.fileSelectPanel1.fileListView.BuildList( true );
            dsLib.showForm( requestForm );
        }

        /// <summary>
        /// Uploads the items in list order and submits the request only when every item reports
        /// isUploadOK; otherwise a message is shown and the dialog stays open for another attempt.
        /// </summary>
        public void online_exchangeRequest_Upload()
        {
            var reqForm = this.requestForm;
            requestForm.disableDecryptButton();

            try
            {
                foreach( IData each in this.requestList )
                {
                    RequestExchangeFile one = ( RequestExchangeFile ) each;
                    one.resetToInit();
                }

                reqForm.fileSelectPanel1.fileListView.BuildList( true );

                var wcForm = dsLib.showWaitingCancelForm( reqForm, "" );
                int i = 0;
                foreach( var eachF in this.requestList )
                {
                    if( wcForm.isCancel )
                    {
                        break;
                    }
                    RequestExchangeFile f = ( RequestExchangeFile ) eachF;
                    string msg = string.Format(dsLib.getResString( "InfoMsg_DecryptCtrl_Msg8" ),
                    ++i, reqForm.fileSelectPanel1.fileListView.Items.Count, f.fileInfo.FullName );
                    wcForm.setMsg( msg );
                    // Each file receives the form and the controller before uploading, because
                    // uploadFile reads and writes uploadID through the controller and refreshes
                    // rows in the form's view.
                    f.setRequestExchangeForm( reqForm, this );
                    // Items not in State_Init, such as filtered ones that keep State_Filter
                    // through the reset, are skipped; nothing is counted here, and the outcome is
                    // judged afterwards from each item's state.
                    if( f.state == RequestExchangeFile.State_Init )
                    {
                        f.uploadFile( wcForm );
                    }
                }
                reqForm.fileSelectPanel1.fileListView.BuildList( true );
                bool isCancelByUser = wcForm.isCancel;

                dsLib.closeWaitingCancelForm( wcForm );
                exchangeOwner.debug( "Upload for FreeViewer. (Count: " + requestList.Count +") [" + ( long ) wcForm.workTime.TotalMilliseconds + " ms]" );

                // Any item that was not uploaded blocks the request: an error, a filtered item, or
                // an item still in Init because the loop was cancelled. Items over the size limit
                // count as OK.
                bool isAllOK = true;
                foreach( var each in requestList )
                {
                    RequestExchangeFile f = ( RequestExchangeFile ) each;
                    if( !f.isUploadOK() )
                    {
                        isAllOK = false;
                        break;
                    }
                }
                if( !isAllOK )
                {
                    dsLib.showSystemMsgBox( reqForm, dsLib.getResString( "InfoMsg_DecryptCtrl_Msg9" ) );
                    return;
                }

                online_exchangeRequest_Do();
            }
            finally
            {
                // The field is read again with ?. and any exception is ignored, so re-enabling the
                // button cannot fail after the request has closed the dialog, and it cannot
                // replace an exception coming from the try block.
                try
                {
                    this.requestForm?.enableDecryptButton();
                }
                catch( Exception )
                {
                }
            }
        }

        /// <summary>
        /// Hides the dialog on its own thread while the request runs. On success (rt 0) the dialog
        /// is closed and a balloon tip is shown; on any other result or an exception the dialog is
        /// shown again.
        /// </summary>
        public void online_exchangeRequest_Do()
        {
            var reqForm = this.requestForm;
            // On the form's own thread, as in the decryption request.
            reqForm.Invoke( new System.Windows.Forms.MethodInvoker( reqForm.Hide ) );
            ExchangeLimitPanel_DataModel limit = requestForm.exchangeLimitPanel1.getInputData();

            // Security files are passed to the owner as an array of full paths.
            string[] secuFileList = new string[limit.secuFileList.Count];
            int j = 0;
            foreach( SecuIDFile eachSecu in limit.secuFileList )
            {
                secuFileList[j++] = eachSecu.fileInfo.FullName;
            }

            int int_OpenTimes = limit.openTimes;
            long start_Date = requestForm.datePanel2.getStartTimeLong();
            long end_Date = requestForm.datePanel2.getEndTimeLong();
            string PASS = limit.password;
            // A null password or MAC is turned into an empty string before the call.
            if( PASS == null )
            {
                PASS = "";
            }
            string MAC = limit.mac;
            if( MAC == null )
            {
                MAC = "";
            }
            bool isPrint = limit.isPrint;
            string wmTemplate = limit.wmTemplate;
            int acl = 4096 | ( isPrint ? 512 : 0 );
            try
            {
                int rt = exchangeOwner.requestDistributeFiles( requestList,
                        reqForm.groupID, reqForm.groupName, reqForm.becauseTA.Text,
                        start_Date, end_Date, int_OpenTimes, PASS, MAC, acl, wmTemplate, secuFileList ,uploadID );
                if( rt == 0 )
                {
                    reqForm.Close();
                    exchangeOwner.setNotifyIconBalloonTip( dsLib.getResString( "InfoMsg_ExchangeCtrl_Msg10" )  );
                }
                else
                {
                    // Codes that the owner treats as general errors get no message here; rt 1 and
                    // any other code use different messages, each formatted with rt.
                    if( !exchangeOwner.isGeneralErrorCode( rt ) )
                    {
                        if( rt == 1 )
                        {
                            string msg = string.Format( dsLib.getResString( "ErrorMsg_Exception_Msg5" ), rt );
                            dsLib.showSystemMsgBox( msg );
                        }
                        else
                        {
                            string msg = string.Format( dsLib.getResString( "InfoMsg_ExchangeCtrl_Msg11" ), rt );
                            dsLib.showSystemMsgBox( msg );
                        }
                    }
                    reqForm.Invoke( new System.Windows.Forms.MethodInvoker( reqForm.Show ) );
                }
            }
            catch( Exception ex )
            {
                string msg = string.Format( dsLib.getResString( "ErrorMsg_Exception_Msg8" ) );
                dsLib.showExceptionMsgBox( msg, ex );
                reqForm.Invoke( new System.Windows.Forms.MethodInvoker( reqForm.Show ) );
            }
        }

    }
}
