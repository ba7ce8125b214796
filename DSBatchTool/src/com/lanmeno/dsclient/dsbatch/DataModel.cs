/*
 * Holds no data or behavior; GUICtrl only constructs one and keeps it in dataModel.
 */
using DSShared.com.lanmeno.dsclient.util;
using DSBatchTool.com.lanmeno.dsclient.dsbatch.util;

namespace DSBatchTool.com.lanmeno.dsclient.dsbatch
{
    public class DataModel
    {


        public DataModel()
        {

        }







    }
}
