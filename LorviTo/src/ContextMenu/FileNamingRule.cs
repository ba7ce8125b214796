/*
 * Splits a file path into directory, extension and base name, and recognises a trailing "(Name)"
 * suffix on the base name that matches a level in SecurityLevelList. The constructor strips any
 * matched suffix, so FileName and FileNameWithoutExt describe the unlabelled name, while
 * CurrentLevel keeps the matched level. GetFullnameWithLevel rebuilds a path with a chosen level's
 * suffix placed before the extension.
 */
using System;
using System.IO;

namespace LorviTo.ContextMenu
{
    class FileNamingRule
    {
        private String mDir;
        private String mFileName;
        private String mFileNameWithoutExt;
        private SecurityLevel mCurrentLevel;
        private String mExt;

        public String DirName
        {
            get { return mDir; }
        }
        public String FileName
        {
            get { return mFileName; }
        }
        public String FileNameWithoutExt
        {
            get { return mFileNameWithoutExt; }
        }
        public SecurityLevel CurrentLevel
        {
            get { return mCurrentLevel; }
        }
        public String ExtName
        {
            get { return mExt; }
        }
        
        public FileNamingRule(String filename)
        {
            mDir = Path.GetDirectoryName(filename);
            mExt = Path.GetExtension(filename);
            mFileNameWithoutExt = Path.GetFileNameWithoutExtension(filename);
            // Levels are tried in list order, which is highest Level first, and break keeps the
            // first match. For example, "C:\d\a(X).doc" with a level named X gives base "a" and
            // level X. If no suffix matches, mCurrentLevel stays null.
            for (int i = 0; i < SecurityLevelList.GetInstance().Count; i++)
            {
                SecurityLevel level = SecurityLevelList.GetInstance()[i];
                String postfix = String.Format("({0})", level.Name);      //如：檔案名字是密件(小秘).doc 
                if (mFileNameWithoutExt.EndsWith(postfix))
                {
                    mCurrentLevel = level;
                    mFileNameWithoutExt = mFileNameWithoutExt.Substring(0, mFileNameWithoutExt.Length - postfix.Length);  //則mFileNameWithoutExt 等於 參數檔名檔去除後綴名(密件.doc)
                    break;
                }
            }
            // The rebuilt FileName carries no level suffix.
            mFileName = mFileNameWithoutExt + mExt;
        }

        /// <summary>
        /// The filename argument is not read; the result comes only from the parsed directory and
        /// the stripped name.
        /// </summary>
        public String GetOriginalFullName(String filename)
        {
            return Path.Combine(this.DirName, this.FileName);
        }

        /// <summary>
        /// For example, DirName "C:\d", base "a", level "Y" and ext ".doc" give "C:\d\a(Y).doc".
        /// The old suffix was already stripped in the constructor, so suffixes do not stack.
        /// </summary>
        public String GetFullnameWithLevel(String level)
        {
            //密件(小秘).doc

            return String.Format("{0}\\{1}({2}){3}", DirName, FileNameWithoutExt, level, ExtName);
        }
    }
}
