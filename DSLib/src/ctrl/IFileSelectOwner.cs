/*
 * Owner side of file selection: it gives access to the library and form, creates IData items,
 * checks duplicates with a cancellable waiting form, and adds and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.ctrl {
    public interface IFileSelectOwner
    {
        
        DSFormLib getDSLib();
        Form getOwnerForm();

        void addRange(List<IData> range);

        IData createDataInstance(String filename);

        Boolean checkIsInFileList(IData data, WaitingCancelForm wf);

        
        void buildList(Boolean isTrue);
        
        void ownerDoing();
    }
}
