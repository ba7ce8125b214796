/*
 * Wraps a remote file or folder item so it can be browsed like a local file system entry. Each
 * instance keeps the server ip, port and web path so that GetFileSystemInfos can list a folder's
 * children through FSListPathAPI and wrap each child as a new instance linked to this one as
 * parent. Equality and hashing rest on the full path.
 */
using ClientStub_CSharp.com.lanmeno.clientstub.server;
using ClientStub_CSharp.com.lanmeno.clientstub.server.data;
using DSShared.com.lanmeno.dsclient.util;
using System;
using System.Collections.Generic;
using System.IO;

namespace DSAgent.com.lanmeno.dsclient.agent.form.dlp.fs
{
    [Serializable]
    public class DLPFileSystemInfo : IEquatable<DLPFileSystemInfo>
    {
        string ip;
        int port;
        string webPath;
        DLPFileSystemInfo parent;

        DSItem info;

        public DLPFileSystemInfo(String ip,int port,String webPath,DSItem fileSystemInfo)
        {
            this.ip = ip;
            this.port = port;
            this.webPath = webPath;
            this.info = fileSystemInfo;
        }

        public DLPFileSystemInfo(DLPFileSystemInfo parent, String ip, int port, String webPath, DSItem fileSystemInfo)
        {
            this.parent = parent;
            this.ip = ip;
            this.port = port;
            this.webPath = webPath;
            this.info = fileSystemInfo;
        }

        /// <summary>
        /// True only when the wrapped item is a DSFolder; any other item counts as not a directory.
        /// </summary>
        public bool IsDirectory { get { return AsDirectory != null; } }

        public DSFolder AsDirectory { get { return info as DSFolder; } }
        public DSFile AsFile { get { return info as DSFile; } }
        public DSItem Info { get { return info; } }
        public DLPFileSystemInfo Parent { get { return parent; } }

        public string Name {get { return info.Name; } }
        /// <summary>
        /// Extension is always empty, and CreationTime returns the current time on each read rather
        /// than a value from the item.
        /// </summary>
        public string Extension { get { return ""; } }
        public DateTime CreationTime { get { return DateTime.Now; } }
        public DateTime LastWriteTime { get { return GUtilCtrl.getInstance().convertCToDateTime(info.ModifyTime);  } }
        public string FullName { get { return info.FullPath; } }
        public FileAttributes Attributes { get { return FileAttributes.Normal; } }

        /// <summary>
        /// Only valid for file items: for a folder AsFile is null, so reading fileSize throws.
        /// </summary>
        public long Length { get { return AsFile.fileSize; } }

        /// <summary>
        /// Each call sends a new listing request and caches nothing; a non-folder, or a null or
        /// empty children array, yields an empty list.
        /// </summary>
        public System.Collections.IEnumerable GetFileSystemInfos()
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            if (IsDirectory)
            {
                FSListPathAPI listPath = new FSListPathAPI(ip, port, webPath, FullName);
                listPath.doPost();
                if (listPath.children != null && listPath.children.Length > 0)
                {
                    for (int i = 0; i < listPath.children.Length; i++)
                    {
                        list.Add(new DLPFileSystemInfo(this, ip, port, webPath, listPath.children[i]));
                    }
                }
            }
            return list;
        }

        #region 实现IEquatable接口的成员包括了一个类型安全的方法 Equals, 可以用来比较当前类对象和同一类型的另一个对象
        public bool Equals(DLPFileSystemInfo other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            // Two wrappers with the same full path are equal even if they came from different
            // parents.
            return object.Equals(other.FullName, this.FullName);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check means a subclass instance never equals a DLPFileSystemInfo.
            if (obj.GetType() != typeof(DLPFileSystemInfo))
            {
                return false;
            }

            return this.Equals(obj as DLPFileSystemInfo);
        }
        public override int GetHashCode()
        {
            // A null item hashes to 0 instead of reading FullName.
            if (info == null)
                return 0;
            return FullName.GetHashCode();
        }
        public static bool operator ==(DLPFileSystemInfo left, DLPFileSystemInfo right)
        {
            // object.Equals handles null on either side before calling the overridden Equals, so
            // == does not call itself.
            return object.Equals(left, right);
        }

        public static bool operator !=(DLPFileSystemInfo left, DLPFileSystemInfo right)
        {
            return !object.Equals(left, right);
        }
        #endregion
    }
}
