/*
 * Screens files picked for decrypt, request-decrypt, encrypt, authorize, exchange and
 * request-exchange, and marks the ones the chosen operation cannot act on. Each isFilterData_*
 * method runs a fixed chain of checks in order: vault membership, encrypted-file type from the
 * core broker, token, writable role, secure level, and archive expiry. Not every method runs every
 * step. The first failing check sets file.state to -1, stores a reason code in file.filter, often
 * fills file.tooltip, and returns. Files that pass are left untouched, so callers read the outcome
 * from state and filter rather than from the bool result. TokenXML and SecureLevelXML are loaded
 * lazily and kept per instance, only to turn numeric tokens and levels into display names.
 */
using System.Collections.Generic;
using DSLib.com.lanmeno.dslib.config;
using DSLib.com.lanmeno.dslib.form.authorize.data;
using DSLib.com.lanmeno.dslib.form.ctrl;
using DSLib.com.lanmeno.dslib.form.decrypt.data;
using DSLib.com.lanmeno.dslib.form.encrypt.data;
using DSLib.com.lanmeno.dslib.form.exchange.data;
using DSShared.com.lanmeno.dsclient.property.config;
using DSUI.com.lanmeno.dsclient.ui.broker;
using DSUI.com.lanmeno.dsclient.ui.property;
using ExchangeFile = DSLib.com.lanmeno.dslib.form.exchange.data.ExchangeFile;

namespace DSUI.com.lanmeno.dsclient.ui.mode {
    /// <summary>
    /// Holds no per-file state. The only fields are the two lazily loaded name tables, so one
    /// instance can filter any number of files in sequence.
    /// </summary>
    public class FilterCtrl {
        /// <summary>
        /// Cached token-name table, created and loaded on the first getTokenXML call. It is needed
        /// only when a token check fails and a tooltip must be built.
        /// </summary>
        private TokenXML tokenXML;
        /// <summary>
        /// Cached secure-level name table, created and loaded on the first getSecureLevelXML call.
        /// It is used only for secure-level tooltips.
        /// </summary>
        private SecureLevelXML slXML;

        public FilterCtrl() {
        }

        /// <summary>
        /// Builds the TokenXML from the shared DSLib held by GUICtrl and calls loadXML once. Later
        /// calls return the same object without reloading, so changes to the source after the first
        /// load are not seen by this instance.
        /// </summary>
        protected TokenXML getTokenXML() {
            if(tokenXML == null) {
                tokenXML = new TokenXML((DSLib.com.lanmeno.dslib.DSLib)GUICtrl.getInstance().dsFormLib);
                tokenXML.loadXML();
            }
            return tokenXML;
        }

        /// <summary>
        /// Same lazy pattern as getTokenXML. The first call constructs and loads the table, and
        /// every later call reuses it.
        /// </summary>
        protected SecureLevelXML getSecureLevelXML() {
            if(slXML == null) {
                slXML = new SecureLevelXML((DSLib.com.lanmeno.dslib.DSLib)GUICtrl.getInstance().dsFormLib);
                slXML.loadXML();
            }
            return slXML;
        }

        /// <summary>
        /// Filters a file for request-decrypt. The vault and type checks always run. The token,
        /// writable-role and secure-level checks run only when isEnableRequestDecrypt() is false.
        /// The expiry check runs for users who are not DCC members. The result is true only for an
        /// unknown-type file in debug mode; every other path returns false.
        /// </summary>
        public bool isFilterData_RequestDecrypt(List<DSShared.com.lanmeno.dsclient.vault.Vault> vaultList, IData data) {
            // A direct cast, so passing an IData that is not a RequestDecryptFile throws
            // InvalidCastException before any check runs.
            RequestDecryptFile file = (RequestDecryptFile) data;

            //- 金庫内 
            if (VaultHelper.isInVault(vaultList, data.fileInfo.FullName)) {
                // The vault check comes first, so a file inside any listed vault is rejected
                // without a broker call. Vault, type and expiry rejections set no tooltip.
                file.state = -1;
                file.filter = (int)OpenFilterState.FILE_IN_VAULT;
                return false;
            }

            // The type code decides which checks follow. This method handles only 0, 2, 3 and 5 (5
            // only when the 5.5-format option is off), and every other value goes on to the later
            // checks.
            int type = GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(file.fileInfo.FullName);
            if (type == 0) {
                file.state = -1;
                file.filter = (int)OpenFilterState.UNKNOW_FILE;
                // In debug mode an unknown-type file is still marked rejected (state -1,
                // UNKNOW_FILE), but the method returns true. That true is the only difference the
                // caller can see.
                if (DSSettingCtrl.getInstance().isDebug()) return true; //- debug 
                return false;
            }

            // Type 2 is rejected with the raw reason code 5, not an OpenFilterState member.
            if (type == 2) {
                file.state = -1;
                file.filter = 5;
                return false;
            }

            // When canDecryptDS55Format() is true, type 5 passes here and continues to the token
            // checks. Here the reason code is 5, while isFilterData_Decrypt uses 11 for the same
            // case.
            if (!ConfigListCtrl.getInstance().canDecryptDS55Format() && type == 5) {
                //- Enable Support 5.5 Format 
                file.state = -1;
                file.filter = 5;
                return false;
            }

            // Type 3 is always rejected with raw reason code 10, whatever the configuration.
            if (type == 3) {
                file.state = -1;
                file.filter = 10;
                return false;
            }

            //- DecryptState 
            if (!ConfigListCtrl.getInstance().isEnableRequestDecrypt()) {
                //- Read Token 
                if (ConfigListCtrl.getInstance().allowDecryptWithReadToken()) {
                    // Reached only when isEnableRequestDecrypt() is false. In read-token mode
                    // cehckFileToken_ReadWriteToken fills res on failure, and the tooltip then
                    // shows the file's token name and its number minus 1024.
                    ErrorTokenResponse res = new ErrorTokenResponse();
                    if (!GUICtrl.getInstance().getMINOZAInterface().cehckFileToken_ReadWriteToken(file.fileInfo.FullName, res)) {
                        file.state = -1;
                        file.filter = (int)OpenFilterState.TOKEN_NOT_MATCH;
                        var fileToken = getTokenXML().getTokenName(res.fileWriteToken);
                        // The token number is shown offset by 1024. For example, a fileWriteToken
                        // of 1030 is formatted as 6. Msg2 is then appended with no user-token
                        // part, unlike the full-token branch below.
                        file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg1"),
                            fileToken, res.fileWriteToken - 1024);
                        file.tooltip += GUICtrl.getInstance().getResString("FilterCtrl_Msg2");
                        return false;
                    }
                } else {
                    ErrorTokenResponse res = new ErrorTokenResponse();
                    // Without read-token mode the stricter checkFileToken is used. Its response
                    // also carries the user's token, which lets the tooltip describe both sides of
                    // the mismatch.
                    if (!GUICtrl.getInstance().getMINOZAInterface().checkFileToken(file.fileInfo.FullName, res)) {
                        file.state = -1;
                        file.filter = (int)OpenFilterState.TOKEN_NOT_MATCH;
                        var fileToken = getTokenXML().getTokenName(res.fileWriteToken);
                        file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg1"), fileToken,
                            res.fileWriteToken - 1024);
                        // A userWriteToken of 0 is treated as the user having no token. Msg4 is
                        // appended instead of a formatted user-token name, so getTokenName is
                        // never called with 0.
                        if (res.userWriteToken != 0) {
                            var clientToken = getTokenXML().getTokenName(res.userWriteToken);
                            file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg3"), clientToken,
                                res.userWriteToken - 1024);
                        } else {
                            file.tooltip += GUICtrl.getInstance().getResString("FilterCtrl_Msg4");
                        }
                        return false;
                    }
                }

                //- Support Writable 
                if (ConfigListCtrl.getInstance().disableCheckWritableRequestDecrypt()) {
                    //- Check Writable Mode 
                    if (!GUICtrl.getInstance().getMINOZAInterface().checkFileRole(file.fileInfo.FullName)) {
                        // The two writable branches differ only in which check runs and which
                        // tooltip is shown. With disableCheckWritableRequestDecrypt() set,
                        // checkFileRole is used (Msg5); otherwise canAuthroizeThisFile is used
                        // (Msg33). Both set WRITABLE_MODE_NOT_SUPPORT.
                        file.state = -1;
                        file.filter = (int)OpenFilterState.WRITABLE_MODE_NOT_SUPPORT;
                        file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg5");
                        return false;
                    }
                } else {
                    //- Check Writable Mode 
                    if (!GUICtrl.getInstance().getMINOZAInterface().canAuthroizeThisFile(file.fileInfo.FullName)) {
                        file.state = -1;
                        file.filter = (int)OpenFilterState.WRITABLE_MODE_NOT_SUPPORT;
                        file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg33");
                        return false;
                    }
                }

                //- Check SL 
                ErrorSecureLevelResponse slres = new ErrorSecureLevelResponse();
                // The limit comes from configuration. Only -2 and -1 are treated as failures, and
                // any other result passes on to the expiry check. slres supplies the numbers shown
                // in the tooltip.
                int isOk = GUICtrl.getInstance().getMINOZAInterface().checkFileSecureLevel(file.fileInfo.FullName, ConfigListCtrl.getInstance().getLimitSecureLevel(), slres);
                // A result of -2 means the file and user levels do not match. The tooltip pairs
                // the file level (Msg6) with the user level (Msg7), each shown as a name and its
                // raw number, without the 1024 offset used for tokens.
                if(isOk == -2) {
                    file.state = -1;
                    file.filter = (int)OpenFilterState.SL_NOT_MATCH;
                    var fileSL = getSecureLevelXML().getSecureLevelName(slres.fileSL);
                    file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg6"), fileSL, slres.fileSL);
                    var userSL = getSecureLevelXML().getSecureLevelName(slres.userSL);
                    file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg7"), userSL, slres.userSL);
                    return false;
                } else if(isOk == -1) {
                    file.state = -1;
                    file.filter = (int)OpenFilterState.OVER_LIMIT_SL;
                    var fileSL = getSecureLevelXML().getSecureLevelName(slres.fileSL);
                    file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg6"), fileSL, slres.fileSL);
                    var limitSL = getSecureLevelXML().getSecureLevelName(slres.limitSL);
                    file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg8"), limitSL, slres.limitSL);
                    return false;
                }
            }

            //- Check File Expire 
            if (!GUICtrl.getInstance().netCtrl.sessionData.isDCCMember) {
                // Expiry is checked only for non-DCC members. A null archive ID skips the remote
                // call, because && short-circuits before isExpireFileID runs.
                var archiveID = GUICtrl.getInstance().minozaInterface.getArchiveID(file.fileInfo.FullName);
                if (archiveID != null && GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isExpireFileID(archiveID)) {
                    file.state = -1; file.filter = (int)OpenFilterState.FILE_EXPIRE;
                    return false;
                }
            }

            // Reaching this line means every check passed. The file's state and filter are left as
            // they were on entry.
            return false;
        }

        /// <summary>
        /// Filters a file for decrypt. Unlike request-decrypt, the token, writable and secure-level
        /// checks run unconditionally, and god mode can bypass everything after the type-0 and
        /// type-2 checks. The result is true only for an unknown-type file in debug mode.
        /// </summary>
        public bool isFilterData_Decrypt(List<DSShared.com.lanmeno.dsclient.vault.Vault> vaultList, IData data) {
            // A direct cast, so any IData other than DecryptFile throws InvalidCastException.
            DecryptFile file = (DecryptFile) data;
            //- 金庫内 
            if (VaultHelper.isInVault(vaultList, data.fileInfo.FullName)) {
                file.state = -1;
                file.filter = (int)OpenFilterState.FILE_IN_VAULT;
                return false;
            }

            int type = GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(file.fileInfo.FullName);
            if (type == 0) {
                file.state = -1;
                file.filter = (int)OpenFilterState.UNKNOW_FILE;
                // In debug mode the file is still marked UNKNOW_FILE, but true is returned.
                // Because this test runs before the god-mode test, god mode does not exempt
                // unknown or type-2 files.
                if (DSSettingCtrl.getInstance().isDebug()) return true; //- debug 
                return false;
            }

            if (type == 2) {
                file.state = -1;
                file.filter = 5;
                return false;
            }

            //- God Mode 
            if (GUICtrl.getInstance().isGodMode) {
                // NO Check Any Limit 
                return false;
            }

            // Reached only when god mode is off. In god mode the method returns false right after
            // the type-2 test, leaving state and filter unchanged, so types 3 and 5 and all token,
            // role, secure-level and expiry checks are skipped.
            if (!ConfigListCtrl.getInstance().canDecryptDS55Format() && type == 5) {
                //- Enable Support 5.5 Format 
                file.state = -1; 
                // Type 5 without 5.5-format support gets raw code 11 here, while
                // isFilterData_RequestDecrypt uses 5 for the same case.
                file.filter = 11;
                return false;
            }

            if (type == 3) {
                file.state = -1;
                file.filter = 10;
                return false;
            }

            //- Read Token 
            if (ConfigListCtrl.getInstance().allowDecryptWithReadToken()) {
                // Read-token mode uses the relaxed token check. On failure the tooltip shows only
                // the file's token (offset by 1024) followed by Msg9.
                ErrorTokenResponse res = new ErrorTokenResponse();
                if (!GUICtrl.getInstance().getMINOZAInterface().cehckFileToken_ReadWriteToken(file.fileInfo.FullName, res)) {
                    file.state = -1;
                    file.filter = (int)OpenFilterState.TOKEN_NOT_MATCH;
                    var fileToken = getTokenXML().getTokenName(res.fileWriteToken);
                    file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg1"),
                        fileToken, res.fileWriteToken - 1024);
                    file.tooltip += GUICtrl.getInstance().getResString("FilterCtrl_Msg9");
                    return false;
                }
            } else {
                ErrorTokenResponse res = new ErrorTokenResponse();
                // The full token check. The tooltip adds the user's token through Msg10 when
                // userWriteToken is non-zero, or Msg11 when it is 0.
                if (!GUICtrl.getInstance().getMINOZAInterface().checkFileToken(file.fileInfo.FullName, res)) {
                    file.state = -1;
                    file.filter = (int)OpenFilterState.TOKEN_NOT_MATCH;
                    var fileToken = getTokenXML().getTokenName(res.fileWriteToken);
                    file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg1"), fileToken,
                        res.fileWriteToken - 1024);
                    if (res.userWriteToken != 0) {
                        var clientToken = getTokenXML().getTokenName(res.userWriteToken);
                        file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg10"), clientToken,
                            res.userWriteToken - 1024);
                    } else {
                        file.tooltip += GUICtrl.getInstance().getResString("FilterCtrl_Msg11");
                    }
                    return false;
                }
            }

            //- Support Writable 
            if (ConfigListCtrl.getInstance().disableCheckWritableDecrypt()) {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().checkFileRole(file.fileInfo.FullName)) {
                    // With disableCheckWritableDecrypt() set, the file must pass checkFileRole
                    // (Msg12). Otherwise canAuthroizeThisFile decides (Msg34).
                    file.state = -1;
                    file.filter = (int)OpenFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg12");
                    return false;
                }
            } else {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().canAuthroizeThisFile(file.fileInfo.FullName)) {
                    file.state = -1;
                    file.filter = (int)OpenFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg34");
                    return false;
                }
            }

            //- Check SL 
            ErrorSecureLevelResponse slres = new ErrorSecureLevelResponse();
            // Same three-way result handling as in request-decrypt, using the configured limit.
            // Only the tooltip keys differ: Msg13 for a user-level mismatch and Msg14 for
            // over-limit.
            int isOk = GUICtrl.getInstance().getMINOZAInterface().checkFileSecureLevel(file.fileInfo.FullName, ConfigListCtrl.getInstance().getLimitSecureLevel(), slres);
            if (isOk == -2) {
                file.state = -1;
                file.filter = (int)OpenFilterState.SL_NOT_MATCH;
                var fileSL = getSecureLevelXML().getSecureLevelName(slres.fileSL);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg6"), fileSL, slres.fileSL);
                var userSL = getSecureLevelXML().getSecureLevelName(slres.userSL);
                file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg13"), userSL, slres.userSL);
                return false;
            } else if (isOk == -1) {
                file.state = -1;
                file.filter = (int)OpenFilterState.OVER_LIMIT_SL;
                var fileSL = getSecureLevelXML().getSecureLevelName(slres.fileSL);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg6"), fileSL, slres.fileSL);
                var limitSL = getSecureLevelXML().getSecureLevelName(slres.limitSL);
                file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg14"), limitSL, slres.limitSL);
                return false;
            }

            //- Check File Expire 
            if (!GUICtrl.getInstance().netCtrl.sessionData.isDCCMember) {
                // For non-DCC members the archive ID is logged through agent_Debug before the
                // remote expiry lookup. A null ID skips both the log and the lookup.
                var archiveID = GUICtrl.getInstance().minozaInterface.getArchiveID(file.fileInfo.FullName);
                if (archiveID != null) {
                    GUICtrl.getInstance().agent_Debug("[DSUI] (FilterCtrl) - check ArchiveID(" + archiveID + ")");

                    if (GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isExpireFileID(archiveID)) {
                        file.state = -1;
                        file.filter = (int)OpenFilterState.FILE_EXPIRE;
                        return false;
                    }
                }
            }

            // All checks passed, or none applied. Nothing on the file is changed.
            return false;
        }

        /// <summary>
        /// Filters a file for encrypt using only the vault and type checks. There is no token,
        /// role, secure-level or expiry step, and true is returned only for type 1 in debug mode.
        /// </summary>
        public bool isFilterData_Encrypt(List<DSShared.com.lanmeno.dsclient.vault.Vault> vaultList, IData data) {
            EncryptFile file = (EncryptFile) data;
            //- 金庫内 
            if (VaultHelper.isInVault(vaultList,  data.fileInfo.FullName)) {
                file.state = -1;
                file.filter = (int) OpenFilterState.FILE_IN_VAULT;
                return false;
            }

            int type = GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(file.fileInfo.FullName);
            // Type 0 is the only code that passes outright here, the reverse of the decrypt
            // methods, where 0 is rejected as unknown.
            if(type == 0) {
                return false;
            } else if(type == 2) {
                file.state = -1;
                file.filter = 5;
                return false;
            } else if (type == 5) {
                file.state = -1;
                file.filter = 11;
                return false;
            } else if(type == 1) {
                file.state = -1;
                file.filter = 1;
                if (DSSettingCtrl.getInstance().isDebug()) return true; //- debug 
                return false;
            } else if (type == 3) {
                file.state = -1;
                file.filter = 10;
                return false;
            }

            // Type codes not listed above, such as 4, also reach this line with state and filter
            // untouched.
            return false;
        }

        /// <summary>
        /// Filters a file for authorize. It runs the vault and type checks and then one
        /// writable-role check. There is no token, secure-level or expiry step, and every path
        /// returns false.
        /// </summary>
        public bool isFilterData_Authorize(List<DSShared.com.lanmeno.dsclient.vault.Vault> vaultList, IData data) {
            AuthorizeFile file = (AuthorizeFile) data;
            //- 金庫内 
            if (VaultHelper.isInVault(vaultList, data.fileInfo.FullName)) {
                file.state = -1;
                file.filter = (int)OpenFilterState.FILE_IN_VAULT;
                return false;
            }

            int type = GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(file.fileInfo.FullName);
            // Type 0 ends the method immediately, so unencrypted files skip the writable-role
            // check below.
            if (type == 0) {
                return false;
            } else if (type == 2) {
                file.state = -1;
                file.filter = 5;
                return false;
            } else if (type == 5) {
                file.state = -1;
                file.filter = 11;
                return false;
            } else if (type == 3) {
                file.state = -1;
                file.filter = 10;
                return false;
            }

            //- Check Writable Mode 
            if (ConfigListCtrl.getInstance().disableCheckWritableAuthorize()) {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().checkFileRole(file.fileInfo.FullName)) {
                    // Rejection codes come from AuthorizeFilterState, not OpenFilterState. The
                    // flag chooses checkFileRole (Msg15) or canAuthroizeThisFile (Msg16).
                    file.state = -1;
                    file.filter = (int)AuthorizeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg15");
                    return false;
                }
            } else {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().canAuthroizeThisFile(file.fileInfo.FullName)) {
                    file.state = -1;
                    file.filter = (int)AuthorizeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg16");
                    return false;
                }
            }

            // Passing files keep their original state and filter.
            return false;
        }

        /// <summary>
        /// Filters a UI-side ExchangeFile directly, with no vault list, so vault membership is not
        /// checked. The steps are: type, full token check, writable role, secure level with limit
        /// -1, and expiry. Every path returns false.
        /// </summary>
        public bool isFilterData_Exchange(DSUI.com.lanmeno.dsclient.ui.mode.data.ExchangeFile file) {
            int type = GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(file.fileInfo.FullName);
            // Type 0 returns at once, so unencrypted files skip the token, role, secure-level and
            // expiry checks.
            if(type == 0) {
                return false;
            } else if (type == 2) {
                file.state = -1;
                file.filter = 5;
                return false;
            } else if (type == 5) {
                file.state = -1;
                file.filter = 11;
                return false;
            } else if (type == 3) {
                file.state = -1;
                file.filter = 10;
                return false;                
            }

            ErrorTokenResponse res = new ErrorTokenResponse();
            // Exchange always uses the full checkFileToken; the read-token option is not
            // consulted. Tooltip keys Msg17 and Msg18 follow the same user-token-0 rule as the
            // decrypt paths.
            if (!GUICtrl.getInstance().getMINOZAInterface().checkFileToken(file.fileInfo.FullName, res)) {
                file.state = -1;
                file.filter = (int)ExchangeFilterState.TOKEN_NOT_MATCH;
                var fileToken = getTokenXML().getTokenName(res.fileWriteToken);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg1"), fileToken,
                    res.fileWriteToken - 1024); 
                if (res.userWriteToken != 0) {
                    var clientToken = getTokenXML().getTokenName(res.userWriteToken);
                    file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg17"), clientToken,
                        res.userWriteToken- 1024);
                } else {
                    file.tooltip += GUICtrl.getInstance().getResString("FilterCtrl_Msg18");
                }
                return false;
            }

            //- Support Writable 
            if (ConfigListCtrl.getInstance().disableCheckWritableExchange()) {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().checkFileRole(file.fileInfo.FullName)) {
                    // disableCheckWritableExchange() picks checkFileRole (Msg19) or
                    // canAuthroizeThisFile (Msg35). The codes come from ExchangeFilterState.
                    file.state = -1;
                    file.filter = (int)ExchangeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg19");
                    return false;
                }
            } else {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().canAuthroizeThisFile(file.fileInfo.FullName)) {
                    file.state = -1;
                    file.filter = (int)ExchangeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg35");
                    return false;
                }
            }

            //- Check SL 
            ErrorSecureLevelResponse slres = new ErrorSecureLevelResponse();
            // The limit passed is -1 rather than the configured limit. Only a -2 result is
            // rejected, so a -1 result from checkFileSecureLevel is not handled here and the file
            // continues to the expiry check.
            int isOk = GUICtrl.getInstance().getMINOZAInterface().checkFileSecureLevel(file.fileInfo.FullName, -1, slres);
            if (isOk == -2) {
                file.state = -1;
                file.filter = (int)ExchangeFilterState.SL_NOT_MATCH;
                var fileSL = getSecureLevelXML().getSecureLevelName(slres.fileSL);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg6"), fileSL, slres.fileSL);
                var userSL = getSecureLevelXML().getSecureLevelName(slres.userSL);
                file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg20"), userSL, slres.userSL);
                return false;
            }

            //- Check File Expire 
            if (!GUICtrl.getInstance().netCtrl.sessionData.isDCCMember) {
                var archiveID = GUICtrl.getInstance().minozaInterface.getArchiveID(file.fileInfo.FullName);
                if (archiveID != null && GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isExpireFileID(archiveID)) {
                    // The expiry rejection uses OpenFilterState.FILE_EXPIRE even though the
                    // earlier codes in this method come from ExchangeFilterState.
                    file.state = -1; file.filter = (int)OpenFilterState.FILE_EXPIRE;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The list-based exchange variant. It adds the vault check in front of the same steps as
        /// isFilterData_Exchange, using the library ExchangeFile type aliased at the top of the
        /// file.
        /// </summary>
        public bool isFilterData_Exchange2(List<DSShared.com.lanmeno.dsclient.vault.Vault> vaultList, IData data) {
            // This uses as, so a mismatched IData gives null rather than an exception. The vault
            // test reads data, not file, and so runs before file is used.
            ExchangeFile file = data as ExchangeFile;
            if (VaultHelper.isInVault(vaultList,  data.fileInfo.FullName)) {
                file.state = -1;
                file.filter = (int)OpenFilterState.FILE_IN_VAULT;
                return false;
            }

            int type = GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(file.fileInfo.FullName);
            if (type == 0) {
                return false;
            } else if (type == 2) {
                file.state = -1;
                file.filter = 5;
                return false;
            } else if (type == 5) {
                file.state = -1;
                file.filter = 11;
                return false;
            } else if (type == 3) {
                file.state = -1;
                file.filter = 10;
                return false;
            }

            ErrorTokenResponse res = new ErrorTokenResponse();
            // Same full token check as the other exchange paths. The user-token part uses Msg21
            // when userWriteToken is non-zero and Msg22 when it is 0.
            if (!GUICtrl.getInstance().getMINOZAInterface().checkFileToken(file.fileInfo.FullName, res)) {
                file.state = -1;
                file.filter = (int)ExchangeFilterState.TOKEN_NOT_MATCH;
                var fileToken = getTokenXML().getTokenName(res.fileWriteToken);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg1"), fileToken, res.fileWriteToken - 1024);
                if (res.userWriteToken != 0) {
                    var clientToken = getTokenXML().getTokenName(res.userWriteToken);
                    file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg21"), clientToken, res.userWriteToken - 1024);
                } else {
                    file.tooltip += GUICtrl.getInstance().getResString("FilterCtrl_Msg22");
                }
                return false;
            }

            //- Support Writable 
            if (ConfigListCtrl.getInstance().disableCheckWritableExchange()) {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().checkFileRole(file.fileInfo.FullName)) {
                    // Shares the disableCheckWritableExchange() flag with isFilterData_Exchange.
                    // The role-check tooltip is Msg23, and the authorize-check tooltip reuses
                    // Msg35.
                    file.state = -1;
                    file.filter = (int)ExchangeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg23");
                    return false;
                }
            } else {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().canAuthroizeThisFile(file.fileInfo.FullName)) {
                    file.state = -1;
                    file.filter = (int)ExchangeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg35");
                    return false;
                }
            }

            //- Check SL 
            ErrorSecureLevelResponse slres = new ErrorSecureLevelResponse();
            // Secure level is again checked with limit -1, and only -2 rejects, using the Msg24
            // tooltip for the user level.
            int isOk = GUICtrl.getInstance().getMINOZAInterface().checkFileSecureLevel(file.fileInfo.FullName, -1, slres);
            if(isOk == -2) {
                file.state = -1;
                file.filter = (int)ExchangeFilterState.SL_NOT_MATCH;
                var fileSL = getSecureLevelXML().getSecureLevelName(slres.fileSL);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg6"), fileSL, slres.fileSL);
                var userSL = getSecureLevelXML().getSecureLevelName(slres.userSL);
                file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg24"), userSL, slres.userSL);
                return false;
            }

            //- Check File Expire 
            if (!GUICtrl.getInstance().netCtrl.sessionData.isDCCMember) {
                var archiveID = GUICtrl.getInstance().minozaInterface.getArchiveID(file.fileInfo.FullName);
                // Same non-DCC expiry check. A null archive ID skips the remote lookup.
                if (archiveID != null && GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isExpireFileID(archiveID)) {
                    file.state = -1; file.filter = (int)OpenFilterState.FILE_EXPIRE;
                    return false;
                }
            }

            // A file that passes every step keeps its original state and filter.
            return false;
        }

        /// <summary>
        /// Filters a UI-side ExchangeFile for request-exchange, with no vault check. It differs
        /// from isFilterData_Exchange only in its writable flag
        /// (disableCheckWritableRequestExchange) and tooltip keys. Every path returns false.
        /// </summary>
        public bool isFilterData_RequestExchange(DSUI.com.lanmeno.dsclient.ui.mode.data.ExchangeFile file) {
            int type = GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(file.fileInfo.FullName);
            if (type == 0) {
                return false;
            } else if (type == 2) {
                file.state = -1;
                file.filter = 5;
                return false;
            } else if (type == 5) {
                file.state = -1;
                file.filter = 11;
                return false;
            } else if (type == 3) {
                file.state = -1;
                file.filter = 10;
                return false;
            }

            ErrorTokenResponse res = new ErrorTokenResponse();
            // Full token check. Msg25 or Msg26 is chosen by whether userWriteToken is non-zero,
            // and both numbers are shown minus 1024.
            if (!GUICtrl.getInstance().getMINOZAInterface().checkFileToken(file.fileInfo.FullName, res)) {
                file.state = -1;
                file.filter = (int)ExchangeFilterState.TOKEN_NOT_MATCH;
                var fileToken = getTokenXML().getTokenName(res.fileWriteToken);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg1"), fileToken,
                    res.fileWriteToken - 1024);
                if (res.userWriteToken != 0) {
                    var clientToken = getTokenXML().getTokenName(res.userWriteToken);
                    file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg25"), clientToken,
                        res.userWriteToken - 1024);
                } else {
                    file.tooltip += GUICtrl.getInstance().getResString("FilterCtrl_Msg26");
                }
                return false;
            }

            //- Exchange Writable 
            if (ConfigListCtrl.getInstance().disableCheckWritableRequestExchange()) {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().checkFileRole(file.fileInfo.FullName)) {
                    // The flag picks checkFileRole (Msg27) or canAuthroizeThisFile (Msg36).
                    file.state = -1;
                    file.filter = (int)ExchangeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg27");
                    return false;
                }
            } else {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().canAuthroizeThisFile(file.fileInfo.FullName)) {
                    file.state = -1;
                    file.filter = (int)ExchangeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg36");
                    return false;
                }
            }

            //- Check SL 
            ErrorSecureLevelResponse slres = new ErrorSecureLevelResponse();
            // Limit -1 is passed, and only the -2 mismatch result is rejected (Msg28 for the user
            // level).
            int isOk = GUICtrl.getInstance().getMINOZAInterface().checkFileSecureLevel(file.fileInfo.FullName, -1, slres);
            if (isOk == -2) {
                file.state = -1;
                file.filter = (int)ExchangeFilterState.SL_NOT_MATCH;
                var fileSL = getSecureLevelXML().getSecureLevelName(slres.fileSL);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg6"), fileSL, slres.fileSL);
                var userSL = getSecureLevelXML().getSecureLevelName(slres.userSL);
                file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg28"), userSL, slres.userSL);
                return false;
            }

            //- Check File Expire 
            if (!GUICtrl.getInstance().netCtrl.sessionData.isDCCMember) {
                var archiveID = GUICtrl.getInstance().minozaInterface.getArchiveID(file.fileInfo.FullName);
                if (archiveID != null && GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isExpireFileID(archiveID)) {
                    // Expiry marks the file with OpenFilterState.FILE_EXPIRE and sets no tooltip.
                    file.state = -1; file.filter = (int)OpenFilterState.FILE_EXPIRE;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The list-based request-exchange variant. It runs the vault check and then the same chain
        /// as isFilterData_RequestExchange on a RequestExchangeFile.
        /// </summary>
        public bool isFilterData_RequestExchange2(List<DSShared.com.lanmeno.dsclient.vault.Vault> vaultList, IData data) {
            // As in isFilterData_Exchange2, as is used. The vault test reads data, so it does not
            // depend on the cast succeeding.
            RequestExchangeFile file = data as RequestExchangeFile;
            if (VaultHelper.isInVault(vaultList, data.fileInfo.FullName)) {
                file.state = -1;
                file.filter = (int)OpenFilterState.FILE_IN_VAULT;
                return false;
            }

            int type = GUICtrl.getInstance().getDSCoreBroker().getEncryptedFileType(file.fileInfo.FullName);
            if (type == 0) {
                return false;
            } else if (type == 2) {
                file.state = -1;
                file.filter = 5;
                return false;
            } else if (type == 5) {
                file.state = -1;
                file.filter = 11;
                return false;
            } else if (type == 3) {
                file.state = -1;
                file.filter = 10;
                return false;
            }

            ErrorTokenResponse res = new ErrorTokenResponse();
            // Token failure tooltips use Msg29 for a non-zero user token and Msg30 when it is 0.
            if (!GUICtrl.getInstance().getMINOZAInterface().checkFileToken(file.fileInfo.FullName, res)) {
                file.state = -1;
                file.filter = (int)ExchangeFilterState.TOKEN_NOT_MATCH;
                var fileToken = getTokenXML().getTokenName(res.fileWriteToken);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg1"), fileToken, res.fileWriteToken - 1024); 
                if (res.userWriteToken != 0) {
                    var clientToken = getTokenXML().getTokenName(res.userWriteToken);
                    file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg29"), clientToken, res.userWriteToken - 1024);
                } else {
                    file.tooltip += GUICtrl.getInstance().getResString("FilterCtrl_Msg30");
                }
                return false;
            }

            //- Support Writable 
            if (ConfigListCtrl.getInstance().disableCheckWritableRequestExchange()) {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().checkFileRole(file.fileInfo.FullName)) {
                    // Same flag as isFilterData_RequestExchange. The role-check tooltip is Msg31,
                    // and the authorize-check path reuses Msg36.
                    file.state = -1;
                    file.filter = (int)ExchangeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg31");
                    return false;
                }
            } else {
                //- Check Writable Mode 
                if (!GUICtrl.getInstance().getMINOZAInterface().canAuthroizeThisFile(file.fileInfo.FullName)) {
                    file.state = -1;
                    file.filter = (int)ExchangeFilterState.WRITABLE_MODE_NOT_SUPPORT;
                    file.tooltip = GUICtrl.getInstance().getResString("FilterCtrl_Msg36");
                    return false;
                }
            }

            //- Check SL 
            ErrorSecureLevelResponse slres = new ErrorSecureLevelResponse();
            // Limit -1 again. A -2 result appends Msg32 with the user's level name and number.
            int isOk = GUICtrl.getInstance().getMINOZAInterface().checkFileSecureLevel(file.fileInfo.FullName, -1, slres);
            if(isOk == -2) {
                file.state = -1;
                file.filter = (int)ExchangeFilterState.SL_NOT_MATCH;
                var fileSL = getSecureLevelXML().getSecureLevelName(slres.fileSL);
                file.tooltip = string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg6"), fileSL, slres.fileSL);
                var userSL = getSecureLevelXML().getSecureLevelName(slres.userSL);
                file.tooltip += string.Format(GUICtrl.getInstance().getResString("FilterCtrl_Msg32"), userSL, slres.userSL);
                return false;
            }

            //- Check File Expire 
            if (!GUICtrl.getInstance().netCtrl.sessionData.isDCCMember) {
                var archiveID = GUICtrl.getInstance().minozaInterface.getArchiveID(file.fileInfo.FullName);
                if (archiveID != null && GUICtrl.getInstance().agentBroker.getRemoteObjAdapter().isExpireFileID(archiveID)) {
                    file.state = -1; file.filter = (int)OpenFilterState.FILE_EXPIRE;
                    return false;
                }
            }

            // Like every other method here, a passing file returns false with state, filter and
            // tooltip unchanged.
            return false;
        }
    }
}
