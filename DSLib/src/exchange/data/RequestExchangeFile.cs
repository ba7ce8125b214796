/*
 * Represents one file in the request dialog and carries it through upload. It keeps a numeric
 * state and, for filtered files, a reason code, and turns them into status text and a row color
 * for the list view. ExchangeCtrl resets the items, binds each to the form and controller with
 * setRequestExchangeForm, and then calls uploadFile. uploadFile checks the file, its hash and the
 * owner's size limit before uploading, creating the shared upload identifier on the controller on
 * first use and reusing it afterwards. Progress callbacks update the percentage, refresh the row
 * through a delay in refreshObject, and return the waiting form's cancel flag.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.util;
using System;
using System.Drawing;
using System.IO;

namespace DSLib.com.lanmeno.dslib.form.exchange.data
{
    [Serializable]
    public class RequestExchangeFile : IUploadData
    {
        /// <summary>
        /// Items start in State_Init; uploadFile moves them to Uploading and then to success, error
        /// or over-size, while State_Filter survives resets.
        /// </summary>
        public const int State_Init = 1;

        public const int State_Uploading = 5;
        public const int State_Upload_Success = 6;
        public const int State_Upload_Error = 7;
        public const int State_Upload_OverMaxUploadSize = 8;

        public const int State_Filter = -1;

        public const int Filter_None = 0;
        public const int Filter_WriteTokenError = 2;
        public const int Filter_RoleTokenError = 3;
        public const int Filter_SecureLevelError = 4;
        public const int Filter_EncFileTypeError = 5;
        public const int Filter_OldEncFile = 10;
        public const int Filter_DS55Error = 11;
        public const int Filter_ExpireFile = 12;
        public const int Filter_InVault = 20;

        public const int Filter_OtherError = 99;
        /// <summary>
        /// Read only when state is State_Filter; getState maps each known code to its own message
        /// and any other code to an Unknown text.
        /// </summary>
        public int filter;

        /// <summary>
        /// Set by the constructor. requestExForm and exchangeCtrl stay null until
        /// setRequestExchangeForm is called, which must happen before uploadFile or refreshObject
        /// uses them.
        /// </summary>
        IExchangeFormOwner exchangeOwner;
        RequestExchangeForm requestExForm;
        ExchangeCtrl exchangeCtrl;

        public int state = State_Init;
        /// <summary>
        /// MinValue means no upload has started on this item, and refreshObject then does nothing.
        /// </summary>
        DateTime actionStartTime = DateTime.MinValue;

        public RequestExchangeFile(DSFormLib lib, IExchangeFormOwner eo, string filename) : base( lib )
        {
            this.fileInfo = new FileInfo( filename );
            this.exchangeOwner = eo;
        }

        public void setRequestExchangeForm( RequestExchangeForm f, ExchangeCtrl c )
        {
            this.requestExForm = f;
            this.exchangeCtrl = c;
        }

        /// <summary>
        /// Filtered items keep State_Filter, their tooltip and exInfo, so they stay out of uploads
        /// and keep failing isUploadOK. All other items return to Init with tooltip and exInfo
        /// cleared.
        /// </summary>
        public void resetToInit()
        {
            if( this.state == State_Filter )
            {
                return;
            }
            this.state = State_Init;
            this.tooltip = null;
            this.exInfo = null;
        }
        public bool isExist()
        {
            return fileInfo.Exists;
        }

        /// <summary>
        /// Over-size files are not sent but still count as OK, so they do not stop ExchangeCtrl
        /// from submitting the request.
        /// </summary>
        public bool isUploadOK()
        {
            switch( state )
            {
                case State_Upload_Success:
                case State_Upload_OverMaxUploadSize:
                    {
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Uploading appends the percentage, so 42 gives the Msg6 text followed by (42 %). An
        /// unmapped filter code such as 7 gives [Unknown(7)], and any unlisted state gives an empty
        /// string.
        /// </summary>
        public string getState()
        {
            switch( state )
            {
                case State_Init:
                    {
                        return dsLib.getResString( "InfoMsg_DecryptFile_Msg5" );
                    }
                case State_Uploading:
                    {
                        return dsLib.getResString( "InfoMsg_DecryptFile_Msg6" ) + "(" + uploadPercentage + " %)";
                    }
                case State_Upload_Success:
                    {
                        return dsLib.getResString( "InfoMsg_DecryptFile_Msg7" );
                    }
                case State_Upload_Error:
                    {
                        return dsLib.getResString( "InfoMsg_DecryptFile_Msg8" );
                    }
                case State_Upload_OverMaxUploadSize:
                    {
                        return "不上傳(超出最大上傳)";
                    }
                case State_Filter:
                    {
                        switch( filter )
                        {
                            case Filter_None:
                                {
                                    return dsLib.getResString( "Filter_Msg1" );
                                }
                            case Filter_WriteTokenError:
                                {
                                    return dsLib.getResString( "Filter_Msg3" );
                                }
                            case Filter_RoleTokenError:
                                {
                                    return dsLib.getResString( "Filter_Msg4" );
                                }
                            case Filter_SecureLevelError:
                                {
                                    return dsLib.getResString( "Filter_Msg5" );
                                }
                            case Filter_EncFileTypeError:
                                {
                                    return dsLib.getResString( "Filter_Msg9" );
                                }
                            case Filter_OldEncFile:
                                {
                                    return dsLib.getResString( "Filter_Msg10" );
                                }
                            case Filter_DS55Error:
                                {
                                    return dsLib.getResString( "Filter_Msg11" );
                                }
                            case Filter_ExpireFile:
                                {
                                    return ( "[已回收文件]" );
                                }
                            case Filter_InVault:
                                {
                                    return dsLib.getResString( "Filter_Msg20" );
                                }
                            default:
                                {
                                    return ( "[Unknown(" + filter + ")]" );
                                }
                        }
                    }
                default:
                    {
                        return ( "" );
                    }
            }
        }
        public string getFileName()
        {
            return fileInfo.Name;
        }

        public string getExt()
        {
            return fileInfo.Extension;
        }

        public string getDate()
        {
            // Fields are not zero-padded and hours use the 24-hour clock, with / between date
            // parts and - before the time.
            return fileInfo.LastWriteTime.ToString( "yyyy/M/d-H:m:s" );
        }

        public string getSize()
        {
            return IData.sizeConvert( fileInfo.Length );
        }

        public string getPath()
        {
            return fileInfo.DirectoryName;
        }

        /// <summary>
        /// Nothing touches the view until 2000 ms after the upload started: a callback at 1500 ms
        /// is ignored, while one at 2100 ms refreshes the row. The first refresh past that point
        /// also selects, focuses and scrolls to the row, once per upload.
        /// </summary>
        public void refreshObject()
        {
            if( actionStartTime == DateTime.MinValue )
            {
                return;
            }
            if( ( DateTime.Now - actionStartTime).TotalMilliseconds > 2000 )
            {
                if( !firstRefresh )
                {
                    requestExForm.fileSelectPanel1.fileListView.SelectObject( this );
                    requestExForm.fileSelectPanel1.fileListView.Select();
                    requestExForm.fileSelectPanel1.fileListView.EnsureModelVisible( this );
                    firstRefresh = true;
                }
                requestExForm.fileSelectPanel1.fileListView.RefreshObject( this );
            }
        }
        bool firstRefresh = false;
        int uploadPercentage;
        public override bool uploadProgressChange(long uploadBytes, long totalBytes, int progressPercentage)
        {
            // Until the first refresh has happened, every callback tries to refresh; after that
            // only a change of percentage does, so repeated reports of 37 % cause a single
            // refresh.
            if( !firstRefresh || this.uploadPercentage != progressPercentage )
            {
                this.uploadPercentage = progressPercentage;
                refreshObject();
            }
            // True asks for the upload to stop because the waiting form was cancelled; without a
            // waiting form the result is false.
            return ( wcForm != null && wcForm.isCancel );
        }

        WaitingCancelForm wcForm = null;
        /// <summary>
        /// Items that were already uploaded return at once, so a retry sends only the rest. The
        /// error and over-size paths refresh the row directly, because refreshObject would skip the
        /// refresh within the first 2000 ms.
        /// </summary>
        public void uploadFile( WaitingCancelForm wcForm )
        {
            this.wcForm = wcForm;

            if( state == State_Upload_Success )
            {
                return;
            }

            // Restarting the clock and clearing firstRefresh re-arms the delayed select-and-scroll
            // for this upload.
            actionStartTime = DateTime.Now;
            firstRefresh = false;
            state = State_Uploading;

            refreshObject();

            if( !File.Exists( fileInfo.FullName ) )
            {
                this.tooltip = dsLib.getResString( "ErrorMsg_Exception_Msg6" );
                state = State_Upload_Error;

                requestExForm.fileSelectPanel1.fileListView.RefreshObject( this );
                return;
            }

            fileMD5 = new DSClibInterface(dsLib).DSClib_GetFileMD5( fileInfo.FullName );
            // A null or empty hash ends this item as an error with a fixed tooltip, and nothing is
            // sent.
            if( fileMD5 == null || fileMD5 == "" )
            {
                this.tooltip = "無法計算出該檔案的 HashCode.";
                state = State_Upload_Error;

                requestExForm.fileSelectPanel1.fileListView.RefreshObject( this );
                return;
            }

            long maxUploadSize = exchangeOwner.maxUploadFileSize();
            // A limit of -1 means no limit. With a limit of 100 bytes, a 150-byte file becomes
            // State_Upload_OverMaxUploadSize without being sent.
            if( maxUploadSize != -1 && fileInfo.Length > maxUploadSize )
            {
                state = State_Upload_OverMaxUploadSize;
                requestExForm.fileSelectPanel1.fileListView.RefreshObject( this );
                return;
            }
            // The first item to reach this point creates the identifier on the controller. A null
            // return marks only this item as failed and leaves uploadID null, so the next item
            // tries to create one again. Later items add to the existing upload, where a return of
            // 0 means success.
            if( exchangeCtrl.uploadID == null )
            {
                exchangeCtrl.uploadID = exchangeOwner.uploadFiles( this, fileInfo.FullName );
                if( exchangeCtrl.uploadID == null )
                {
                    state = State_Upload_Error;
                }
                else
                {
                    state = State_Upload_Success;
                }
            }
            else if( exchangeOwner.uploadFilesByUploadID( this, fileInfo.FullName, exchangeCtrl.uploadID ) == 0 )
            {
                state = State_Upload_Success;
            }
            else
            {
                state = State_Upload_Error;
            }

            // Within the first 2000 ms this refresh is skipped; ExchangeCtrl rebuilds the whole
            // list after the run.
            refreshObject();
        }

        /// <summary>
        /// Filtered and failed items are shown in red, and every other state in black.
        /// </summary>
        public override Color getStateColor()
        {
            switch( state )
            {
                case State_Filter:
                case State_Upload_Error:
                    {
                        return Color.Red;
                    }
                default:
                    {
                        return Color.Black;
                    }
            }
        }
    }
}
