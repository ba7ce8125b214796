using System;
using System.Collections.Generic;

namespace ClientStub_CSharp.com.lanmeno.rest.wjip.data
{
    /// <summary>
    /// The WJIP server's label of one document.
    /// </summary>
    public class WJIPFile
    {
        public string clientFullPath;
        public string sha256;
        public string wjipLabel;
        public int wjipLabelState;
        public string wjipLabelStateStr;
    }

    public class BatchWJIPFile
    {
        public List<WJIPFile> wjipFileList = new List<WJIPFile>();
    }
}
