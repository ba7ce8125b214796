/*
 * Displays a marquee progress dialog that starts the given API's asynchronous post when first
 * shown, and lets the user cancel by closing it. setBaseAPI must run before the dialog is shown,
 * because the Shown handler uses baseAPI without a null check.
 */
using System;
using ClientStub_CSharp.utility;
using Newtonsoft.Json;
using ClientStub_CSharp.com.lanmeno.clientstub.client.ds;
using ClientStub_CSharp.com.lanmeno.clientstub.client;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    public partial class WorkingCancelDialog : System.Windows.Forms.Form
    {

        public BaseAPI baseAPI;
        /// <summary>
        /// Set true only by the Cancel button, so callers can tell a user cancel from other closes.
        /// </summary>
        public bool isCancel;

        public WorkingCancelDialog()
        {
            InitializeComponent();
        }

        public void setBaseAPI(BaseAPI api,string message)
        {
            baseAPI = api;
            // A null message leaves the label's current text unchanged.
            if (message != null)
            {
                msgLB.Text = message;
            }
        }

        /// <summary>
        /// cancelボタンクリック時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelJB_Click(object sender, EventArgs e)
        {
            isCancel = true;
            this.Close();
        }

        private void WorkingCancelDialog_Shown(object sender, EventArgs e)
        {
            baseAPI.doPostAsync();
            
        }
    }
}
