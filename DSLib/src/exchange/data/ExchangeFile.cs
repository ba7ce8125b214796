/*
 * Wraps one file on disk together with a progress state and a filter reason, for a copy
 * ("exchange") flow and an upload flow. exchangeFile drives a copy run: it marks the file
 * Exchanging, then for a single target or for each ID file sets checkSecuIDFile, validates the
 * target through checkDestFile, which relies on getDestFileInfo, and hands the work to the owner.
 * It records success or error in state and logs each outcome through the owner. getState,
 * getUploadState and getStateColor turn state and filter into display text and colour, and
 * resetToInit prepares a file for another run.
 */
using DSLib.com.lanmeno.dslib.form.common.data;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace DSLib.com.lanmeno.dslib.form.exchange.data
{
    /// <summary>
    /// state and filter are public fields that outside code may set directly; filter is read only
    /// while state is State_Filter.
    /// </summary>
    [Serializable]
    public class ExchangeFile : IData
    {
        /// <summary>
        /// State values count up from Init, which is 1. Exchange states run 2 to 4 and upload
        /// states 5 to 7. A filtered file uses -1 with the reason kept in filter.
        /// </summary>
        public const int State_Init = 1;
        public const int State_Exchanging = State_Init + 1;
        public const int State_Exchange_Success = State_Exchanging + 1;
        public const int State_Exchange_Error = State_Exchange_Success + 1;

        public const int State_Uploading = State_Exchange_Error + 1;
        public const int State_Upload_Success = State_Uploading + 1;
        public const int State_Upload_Error = State_Upload_Success + 1;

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
        /// Defaults to 0, which is Filter_None, until someone assigns a reason.
        /// </summary>
        public int filter;

        /// <summary>
        /// Within this class state only moves between Init, Exchanging and the two exchange
        /// results; upload and filter states are assigned from outside.
        /// </summary>
        public int state = State_Init;
        /// <summary>
        /// Does the actual conversion and receives every log entry, so exchangeFile and
        /// checkDestFile need it to be non-null.
        /// </summary>
        IExchangeFormOwner exchangeOwner;
        ExchangeForm exchangeForm;

        public ExchangeFile( DSFormLib lib, IExchangeFormOwner eo, string filename ) : base( lib )
        {
            // The constructor does not check that the file exists, so a missing file can still be
            // listed; isExist and exchangeFile test it later.
            this.fileInfo = new FileInfo( filename );
            this.exchangeOwner = eo;
        }

        public void setExchangeForm( ExchangeForm f )
        {
            this.exchangeForm = f;
        }

        /// <summary>
        /// A filtered file stays filtered for good, because a rerun never clears its reason.
        /// </summary>
        public void resetToInit()
        {
            if( this.state == State_Filter )
            {
                return;
            }
            // Clearing tooltip and exInfo keeps error text from a previous run from showing on the
            // next one.
            this.state = State_Init;
            this.tooltip = null;
            this.exInfo = null;
        }
        public bool isExist()
        {
            // FileInfo holds the state it first read until refreshed, whereas exchangeFile calls
            // File.Exists on the full path for a fresh check.
            return fileInfo.Exists;
        }
        /// <summary>
        /// Label shown for the local copy flow. Upload states are not handled and yield an empty
        /// string.
        /// </summary>
        public  string getState()
        {
            switch( state )
            {
                case State_Init:
                    {
                        return dsLib.getResString( "InfoMsg_ExchangeFile_Msg1" );
                    }
                case State_Exchanging:
                    {
                        return dsLib.getResString( "InfoMsg_ExchangeFile_Msg2" );
                    }
                case State_Exchange_Success:
                    {
                        return dsLib.getResString( "InfoMsg_ExchangeFile_Msg3" );
                    }
                case State_Exchange_Error:
                    {
                        return dsLib.getResString( "InfoMsg_ExchangeFile_Msg4" );
                    }
                case State_Filter:
                    {
                        // Values without a case, such as Filter_OtherError, fall to default;
                        // filter 99 shows "[Unknown(99)]".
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
                                    // This text is a fixed literal, not a resource lookup, so it
                                    // does not change with the resource language.
                                    return ( "[已回收文件]");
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

        /// <summary>
        /// Label shown for the upload flow. Only two filter reasons have their own text; all others
        /// show as Unknown with the number.
        /// </summary>
        public string getUploadState()
        {
            // Exchange states have no case here, so a file in State_Exchange_Success (3) shows an
            // empty string in the upload view.
            switch( state )
            {
                case State_Init:
                    {
                        return dsLib.getResString( "InfoMsg_DecryptFile_Msg5" );
                    }
                case State_Uploading:
                    {
                        return dsLib.getResString( "InfoMsg_DecryptFile_Msg6" );
                    }
                case State_Upload_Success:
                    {
                        return dsLib.getResString( "InfoMsg_DecryptFile_Msg7" );
                    }
                case State_Upload_Error:
                    {
                        return dsLib.getResString( "InfoMsg_DecryptFile_Msg8" );
                    }
                case State_Filter:
                    {
                        switch( filter )
                        {
                            case Filter_None:
                                {
                                    // This is a literal rather than a resource string, unlike the
                                    // state labels above.
                                    return "不過濾";
                                }
                            case Filter_EncFileTypeError:
                                {
                                    return "[流通檔]";
                                }
                            default:
                                {
                                    // Reasons handled by getState fall through here;
                                    // Filter_InVault (20) shows "[Unknown(20)]".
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
            // Uses local time with no zero padding. In .NET custom formats "/" and ":" become the
            // current culture's date and time separators.
            return fileInfo.LastWriteTime.ToString( "yyyy/M/d-H:m:s" );
        }

        public string getSize()
        {
            // FileInfo.Length throws FileNotFoundException if the file no longer exists.
            return IData.sizeConvert( fileInfo.Length );
        }

        public string getPath()
        {
            // This is the containing folder only, without the file name.
            return fileInfo.DirectoryName;
        }

        /// <summary>
        /// With an ID file set, the copy goes into a subfolder named after it under dst. For
        /// example, with dst "D:\out\", ID file "a.sid" and source "x.doc", the copy becomes
        /// D:\out\a\x.doc. dst must end with a separator.
        /// </summary>
        public override FileInfo getDestFileInfo( string dst )
        {
            // A null return means no source is known; callers get no path in that case.
            if( fileInfo == null )
            {
                return null;
            }

            // dst is joined as given, with no separator added. checkSecuIDFile keeps its value
            // after exchangeFile returns, so a later call here still uses the last ID file that
            // run reached.
            var newDstPath = dst
                + ( this.checkSecuIDFile == null ? ""
                : Path.GetFileNameWithoutExtension( this.checkSecuIDFile.fileInfo.Name ) + "\\");
            return new FileInfo( newDstPath + fileInfo.Name );
        }


        /// <summary>
        /// Links exchangeFile to getDestFileInfo: it must point at the current ID file before
        /// checkDestFile runs, so the path and overwrite checks target the right subfolder.
        /// </summary>
        SecuIDFile checkSecuIDFile;
        private string GetMD5HashFromFile( string fileName )
        {
            // Builds a new helper on each call and returns whatever the library reports as the
            // file's MD5.
            DSClibInterface DSClibHelper = new DSClibInterface( dsLib );
            return DSClibHelper.DSClib_GetFileMD5( fileName );
        }
        /// <summary>
        /// Makes one copy, or one copy per ID file when an ID list is used. It stops at the first
        /// failure, and every outcome is logged with code 1 for success or 2 for failure.
        /// </summary>
        public bool exchangeFile( long startTime, long endTime, int openTimes, string mac, string password,
            bool isSecuIDList, List<IData> secuIDList, 
            string dst, string privateKey, int acl, string wmTemplate,
            WaitingCancelForm wcForm,
            ref bool checkForAll, ref bool isOverwrite, ref bool isCancel )
        {
            // Set before the existence test, so a missing file still ends in State_Exchange_Error
            // rather than staying in Init.
            state = State_Exchanging;
            if( !File.Exists( fileInfo.FullName ) )
            {
                this.tooltip = dsLib.getResString( "ErrorMsg_Exception_Msg6" );
                state = State_Exchange_Error;
                // Logged with code 2, an empty hash and no destination, since nothing was read or
                // written.
                exchangeOwner.log_InfoForFreeViewer(2, startTime, endTime, openTimes, "", "", fileInfo.FullName, null);
                return false;
            }
            // 0 means success and any other value is failure. The ID-list branch is entered only
            // with at least one entry, so this default is always overwritten there.
            int apiRT = 0;
            // An empty ID list is treated the same as "no ID list", so a single copy goes straight
            // into dst.
            if( !isSecuIDList || secuIDList.Count == 0 )
            {
                // Cleared so getDestFileInfo yields dst plus the file name, not a subfolder left
                // from an earlier run.
                checkSecuIDFile = null;
                // checkDestFile has already set the error state and logged, so the method returns
                // without logging again.
                if( !this.checkDestFile( wcForm, startTime, endTime, openTimes, dst, ref checkForAll, ref isOverwrite, ref isCancel ) )
                {
                    return false;
                }
                apiRT = exchangeOwner.exchangeFile( this, fileInfo,
                    startTime, endTime, openTimes, mac, password, null,
                    dst, privateKey, acl, wmTemplate );
            }
            else
            {
                // Each element is cast to SecuIDFile; an element of another IData type throws
                // InvalidCastException.
                foreach( SecuIDFile each in secuIDList )
                {
                    checkSecuIDFile = each;
                    // checkForAll, isOverwrite and isCancel are passed by ref, so an answer given
                    // for one ID file carries over to later ones and back to the caller.
                    if( !this.checkDestFile( wcForm, startTime, endTime, openTimes, dst, ref checkForAll, ref isOverwrite, ref isCancel ) )
                    {
                        return false;
                    }
                    apiRT = exchangeOwner.exchangeFile( this, fileInfo,
                        startTime, endTime, openTimes, mac, password, each,
                        dst, privateKey, acl, wmTemplate );
                    // Copies made for earlier ID files stay on disk when a later one fails, yet
                    // the whole file is still reported as an error.
                    if( apiRT != 0 )
                    {
                        // Leaving the loop with a nonzero apiRT sends control to the error branch
                        // below.
                        break;
                    }
                }
            }
            if( apiRT == 0 )
            {
                // The state is set before logging, so it reads as success even if computing the
                // hash throws.
                state = State_Exchange_Success;

                // The hash is computed after conversion, and it is taken from the source file.
                exchangeOwner.log_InfoForFreeViewer(1, startTime, endTime, openTimes, "", GetMD5HashFromFile(fileInfo.FullName), fileInfo.FullName, this.dstFilename);

                return true;
            }
            else
            {
                state = State_Exchange_Error;

                // The source hash is still computed and logged on failure, unlike the early exits,
                // which log an empty hash.
                exchangeOwner.log_InfoForFreeViewer(2, startTime, endTime, openTimes, "", GetMD5HashFromFile(fileInfo.FullName), fileInfo.FullName, null);

                return false;
            }
        }
        /// <summary>
        /// Fails when the target path equals the source path, compared case-insensitively, or when
        /// the overwrite check declines. Both cases log a failure.
        /// </summary>
        public bool checkDestFile( WaitingCancelForm wcForm,
            long startTime, long endTime, int openTimes,
            string dst, ref bool checkForAll, ref bool isOverwrite, ref bool isCancel )
        {
            // Both full paths are lower-cased before comparing. With dst "C:\docs\", no ID file
            // and source "C:\Docs\x.doc", both become "c:\docs\x.doc", so the copy is refused.
            if( getDestFileInfo( dst ).FullName.ToLower() == fileInfo.FullName.ToLower() )
            {
                this.tooltip = dsLib.getResString( "ErrorMsg_Exception_Msg9" );
                state = State_Exchange_Error;

                exchangeOwner.log_InfoForFreeViewer( 2, startTime, endTime, openTimes, "", "", fileInfo.FullName, null );

                return false;
            }
            // checkOverwrite gets the shared ref flags and wcForm, so its decision may also apply
            // to later files in the same run.
            if( !checkOverwrite( wcForm, dst, ref checkForAll, ref isOverwrite, ref isCancel ) )
            {
                this.tooltip = dsLib.getResString( "ErrorMsg_Exception_Msg7" );
                state = State_Exchange_Error;

                exchangeOwner.log_InfoForFreeViewer( 2, startTime, endTime, openTimes, "", "", fileInfo.FullName, null );

                return false;
            }
            return true;
        }

        /// <summary>
        /// Only filtered and failed files are red; Init, in-progress and successful states all show
        /// black.
        /// </summary>
        public override Color getStateColor()
        {
            switch( state )
            {
                case State_Filter:
                case State_Exchange_Error:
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
