/*
 * Keeps one file held by an open FileStream plus a byte lock from offset 0 of length
 * Int32.MaxValue, and manages a companion .jlock file beside it. tryLock opens, locks and then
 * builds the .jlock, while Lock only reopens and relocks. UnlockForRead and LockForRead toggle the
 * byte lock but keep the stream open. Unlock closes the stream. release closes the stream and, if
 * this instance built the .jlock, clones from it back onto the file and deletes it. isLock simply
 * reports whether a stream is currently open.
 */
using System;
using System.IO;
using DSAgent.com.lanmeno.dsclient.agent.mode;
using DSAgent.com.lanmeno.dsclient.debug;
using DSAgent.com.lanmeno.dsclient.monitor.folder.action;
using MINOZA.EncTool;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Threading;

namespace DSAgent.com.lanmeno.dsclient.monitor.ds
{
    public class DSLockFile
    {
        /// <summary>
        /// Serialises createJLockFile and cleanJLockFile on this instance, so buildLockFile and the
        /// .jlock on disk change together.
        /// </summary>
        private object jlock_create_lock = new Object();
        private String filename;
        private String targetFilename;
        private FileStream lockStream;
        /// <summary>
        /// True only between a successful createJLockFile and the next cleanJLockFile. While it is
        /// false, cleanJLockFile leaves any existing .jlock alone.
        /// </summary>
        private bool buildLockFile = false;
        /// <summary>
        /// Win32 error codes, compared against the low 16 bits of an exception's HRESULT.
        /// </summary>
        private const int ERROR_SHARING_VIOLATION = 32;
        private const int ERROR_LOCK_VIOLATION = 33;

        public DSLockFile(String name)
        {
            this.filename = name;
            this.targetFilename = this.filename;
        }

        public String getTargetFilename()
        {
            return this.targetFilename;
        }

        public String getLockFilename()
        {
            return this.filename + ".jlock";
        }
        public String getAttrFilename()
        {
            return this.filename + ".wnjattr";
        }

        public bool isLock()
        {
            return (this.lockStream != null);
        }
        public bool isBuildLockFile()
        {
            return this.buildLockFile;
        }
        protected void cleanAttr()
        {
            try
            {
                if (File.Exists(getAttrFilename()))
                {
                    File.Delete(getAttrFilename());
                }
            }
            catch (Exception ex)
            {
                DebugConsole.writeException(ex);
            }
        }
        public int tryLock()
        {
            // Holding an open stream already counts as success, and the .jlock is not rebuilt in
            // that case.
            if (this.lockStream != null)
            {
                return 0;
            }
            try
            {
                this.lockStream = new FileStream(filename, System.IO.FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                this.lockStream.Lock(0, Int32.MaxValue);
            }
            catch (System.IO.IOException ex)
            {
                try
                {
                    // If the constructor threw, lockStream is still null, and the
                    // NullReferenceException from Close is absorbed by the empty catch. If Lock
                    // threw, this closes the stream that was opened.
                    this.lockStream.Close();
                }
                catch (Exception)
                {
                }
                this.lockStream = null;
                // A sharing violation surfaces as HRESULT 0x80070020. Masking with (1 << 16) - 1 =
                // 0xFFFF leaves 0x20 = 32, which equals ERROR_SHARING_VIOLATION.
                int errorCode = System.Runtime.InteropServices.Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                if (errorCode == ERROR_SHARING_VIOLATION || errorCode == ERROR_LOCK_VIOLATION)
                {
                    // A sharing or lock violation means another handle holds the file, so the
                    // caller is told to retry. Any other IOException propagates, and so does any
                    // exception that is not an IOException.
                    return FolderAction.FolderAction_ErrorCode_AlowaysRetry;
                }
                else
                {
                    throw ex;
                }
            }
            // The .jlock is built only after the lock succeeds. If building it throws, the
            // exception propagates with the stream still open, and release is what closes it.
            this.createJLockFile(this.filename);
            return 0;
        }

        /// <summary>
        /// Does the same open-and-lock as tryLock but never touches the .jlock. encryptFile uses it
        /// to retake the file after its renames.
        /// </summary>
        public int Lock()
        {
            if (this.lockStream!=null)
            {
                return 0;
            }
            try
            {
                this.lockStream = new FileStream(filename, System.IO.FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                this.lockStream.Lock(0, Int32.MaxValue);
            }
            catch (System.IO.IOException ex)
            {
                try
                {
                    this.lockStream.Close();
                }
                catch (Exception) { }
                this.lockStream = null;
                int errorCode = System.Runtime.InteropServices.Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                if (errorCode == ERROR_SHARING_VIOLATION || errorCode == ERROR_LOCK_VIOLATION)
                {
                    return FolderAction.FolderAction_ErrorCode_AlowaysRetry;
                }
                else
                {
                    throw ex;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reapplies the byte lock on the still-open stream; any failure is swallowed.
        /// </summary>
        public void LockForRead()
        {
            if (this.lockStream != null)
            {
                try
                {
                    this.lockStream.Lock(0, Int32.MaxValue);
                }
                catch (Exception)
                {
                }
            }
        }

        public void UnlockForRead()
        {
            if (this.lockStream != null)
            {
                try
                {
                    this.lockStream.Unlock(0, Int32.MaxValue);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Closing the stream also releases its byte lock. Afterwards isLock is false, and Lock or
        /// tryLock can reopen the file.
        /// </summary>
        public void Unlock()
        {
            if (this.lockStream != null)
            {
                try
                {
                    this.lockStream.Close();
                }
                catch (Exception)
                {
                }
                this.lockStream = null;
            }
        }

        public void release()
        {
            Unlock();
            this.cleanJLockFile(this.filename);
        }
        public void createJLockFile(String filename)
        {
            lock (this.jlock_create_lock)
            {
                // The .jlock path always comes from this.filename; the parameter is used only as
                // the clone source.
                String jlockFilename = this.getLockFilename();
                // File.Delete does nothing when the file is absent. A leftover .jlock that
                // survives the delete raises an exception instead of being reused.
                System.IO.File.Delete(jlockFilename);
                if (File.Exists(jlockFilename))
                {
                    throw new Exception("Can not clean jlock file.(" + this.getLockFilename() + ")");
                }
                // File.Create returns an open stream, and closing it at once leaves an empty
                // .jlock.
                File.Create(jlockFilename).Close();
                try
                {
                    // Cloning from the original onto the .jlock is best effort. A failure is only
                    // logged, and buildLockFile is still set.
                    new FileAttrsCloner(filename).CloneTo(this.getLockFilename());
                }
                catch (Exception ex)
                {
                    DebugConsole.writeException(ex);
                }
                this.buildLockFile = true;
            }
        }
        public void cleanJLockFile(String filename)
        {
            lock (this.jlock_create_lock)
            {
                if (!this.buildLockFile)
                {
                    return;
                }
                try
                {
                    if (File.Exists(this.getLockFilename()))
                    {
                        try
                        {
                            // The reverse clone, from the .jlock onto the file, runs before the
                            // .jlock is deleted. Its failure is logged, and the delete still
                            // happens.
                            new FileAttrsCloner(this.getLockFilename()).CloneTo(filename);
                        }
                        catch (Exception ex)
                        {
                            DebugConsole.writeException(ex);
                        }
                        File.Delete(this.getLockFilename());
                    }
                }
                catch (Exception)
                {
                }
                // Reset even if the delete threw, so a later call will not try to remove the
                // .jlock again.
                this.buildLockFile = false;
            }
        }
    }
}
