/*
 * Represents one file row in the encryption list and carries out its part of a batch. state goes
 * from State_Init to State_Encrypting and then to success or error inside encryptFile, while
 * State_Filter, together with a filter code, marks a row that is shown but not processed. The
 * getters feed the list view with the name, extension, date, size, folder, a localized state text
 * and a colour. encryptFile checks that the source still exists, asks about overwriting in the
 * destination unless the source is being decrypted, then passes the work to the owner and logs the
 * outcome through it.
 */
using System;
using System.IO;

using DSLib.com.lanmeno.dslib.form.ctrl;

namespace DSLib.com.lanmeno.dslib.form.encrypt.data {
    [Serializable]
    public class EncryptFile : IData {
        public const int State_Init=1; // 欲進行加解密
        public const int State_Encrypting=2;
        public const int State_Encrypt_Success=3;
        public const int State_Encrypt_Error=4;

        public const int State_Filter=-1; // 過濾資料

            public const int Filter_None=0;
            public const int Filter_AlreadyEncFile=1;// 已經是加密檔，不需要繼續加密
            public const int Filter_EncFileTypeError=5;// 欲進行解密，但這不是加密檔，不能進行解密

            public const int Filter_OldEncFile=10;// 舊的加密檔，無IV
            public const int Filter_DS55Error=11;// DS 5.5 以下版本，在 DSAdvance 4 上，出現加密失敗狀況

            public const int Filter_InVault=20;// 在金庫內的檔案，不能進行檔案加密

        public const int Filter_OtherError=99;// 其他過濾狀況

        /// <summary>
        /// Starts in State_Init so a new row is picked up by the next batch; filter is only read
        /// when state is State_Filter.
        /// </summary>
        public int state=State_Init;
        public int filter=Filter_None; // 沒有過濾訊息
        private IEncryptFormOwner encryptOwner;

        public EncryptFile(DSFormLib lib, IEncryptFormOwner owner, string filename) 
                    : base(lib) {
            this.encryptOwner=owner;
            this.fileInfo=new System.IO.FileInfo(filename);
        }

        public EncryptForm encryptForm;
        public void setEncryptForm(EncryptForm f) {
            this.encryptForm=f;
        }

        public bool isExist() {
            return this.fileInfo.Exists;
        }

        /// <summary>
        /// Filtered rows return early so their filter reason stays; all other rows go back to
        /// State_Init with tooltip and exInfo cleared.
        /// </summary>
        public void resetToInit() {
            int state=this.state;
            if ( state==State_Filter) {
                return;
            }

            this.state=State_Init;
            this.tooltip=null;
            this.exInfo=null;
        }

        /// <summary>
        /// Red marks rows that were filtered or failed; rows that are waiting, in progress or done
        /// are black.
        /// </summary>
        public override System.Drawing.Color getStateColor() {
            int state=this.state;
            if ( state==State_Filter) {
                return System.Drawing.Color.Red;
            }

            if ( state==State_Encrypt_Error) {
                return System.Drawing.Color.Red;
            }

            return System.Drawing.Color.Black;
        }

        /// <summary>
        /// For State_Filter the text comes from the filter code; a code with no branch, e.g.
        /// Filter_OtherError, yields "[Unknown(99)]", and a state outside the known ones yields an
        /// empty string.
        /// </summary>
        public  string getState() {
            int state=this.state;
            if (state == State_Init) {
                return dsLib.getResString("InfoMsg_EncryptFile_Msg1");
            }

            if (state == State_Encrypting) {
                return dsLib.getResString("InfoMsg_EncryptFile_Msg2");
            }

            if (state == State_Encrypt_Success) {
                return dsLib.getResString("InfoMsg_EncryptFile_Msg3");
            }

            if (state == State_Encrypt_Error) {
                return dsLib.getResString("InfoMsg_EncryptFile_Msg4");
            }

            if ( state==State_Filter) {
                // The local now holds the filter code for the checks that follow.
                state=this.filter;
                if ( state==Filter_None) {
                   return dsLib.getResString("Filter_Msg1");
                }

                if ( state==Filter_AlreadyEncFile) {
                   return dsLib.getResString("Filter_Msg8");
                }
                

                if ( state==Filter_EncFileTypeError) {
                    return dsLib.getResString("Filter_Msg9");
                }

                if ( state==Filter_OldEncFile) {
                    return dsLib.getResString("Filter_Msg10");
                }

                if ( state==Filter_DS55Error) {
                    return dsLib.getResString("Filter_Msg11");
                }

                if ( state==Filter_InVault) {
                    return dsLib.getResString("Filter_Msg20");
                }
                return "[Unknown(" + state + ")]";
            }
            return "";
        }

        public string getFileName() {
            return this.fileInfo.Name;
        }
        public string getExt() {
            return this.fileInfo.Extension;
        }

        /// <summary>
        /// The custom format has no zero padding, so single-digit months, days, hours, minutes and
        /// seconds show as one digit.
        /// </summary>
        public string getDate() {
            return this.fileInfo.LastWriteTime.ToString("yyyy/M/d-H:m:s");
        }

        public string getSize() {
            return IData.sizeConvert(this.fileInfo.Length);
        }

        public string getPath() {
            return this.fileInfo.DirectoryName;
        }

        /// <summary>
        /// Returns true only when the owner's encryptFile_UserMode returns 0; the three ref flags
        /// are shared across the whole batch and passed on to checkOverwrite.
        /// </summary>
        public bool encryptFile(bool isSourceDecrypt, string dst, string privateKey,
                        WaitingCancelForm wcForm,
                        ref bool checkForAll, ref bool isOverwrite, ref bool isCancel) {
            // Marked as in progress before any check, so each failure path below replaces it with
            // State_Encrypt_Error.
            this.state=State_Encrypting;
            // Asks the file system again instead of reading the cached FileInfo, since the file
            // may have been removed after it was listed.
            bool existFile=File.Exists(this.fileInfo.FullName);
            if (!existFile) {
                this.tooltip=dsLib.getResString("ErrorMsg_Exception_Msg6");
                this.state=State_Encrypt_Error;
                return false;
            }

            // The overwrite check is skipped in source-decrypt mode, where no destination folder
            // was checked by the caller.
            if (!isSourceDecrypt) {
                if (!checkOverwrite(wcForm, dst, ref checkForAll, ref isOverwrite, ref isCancel)) {
                    this.tooltip=dsLib.getResString("ErrorMsg_Exception_Msg7");
                    this.state=State_Encrypt_Error;
                    return false;
                }
            }

            // Both success and failure are reported to the owner's log; success also records
            // dstFilename next to the source path.
            int callResult=this.encryptOwner.encryptFile_UserMode(this, this.fileInfo, isSourceDecrypt, dst, privateKey);
            if ( callResult==0) {
                this.state=State_Encrypt_Success;
                this.encryptOwner.logClientEncryptFiles_Success(fileInfo.FullName, this.dstFilename);
                return true;
            }else {
                this.state=State_Encrypt_Error;
                this.encryptOwner.logClientEncryptFiles_Fail(fileInfo.FullName);
                return false;
            }
        }
    }
}
