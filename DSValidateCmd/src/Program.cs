using System;
using DSShared.com.lanmeno.dsclient.util;
using DSValidateCmd.com.lanmeno.dsvalidate.validate;

/* example: DSValidateCmd.exe
 *
 * Checks the client's connection to the management servers of DSSetting.ini and sets the
 * client's time to the server's.
 */
namespace DSValidateCmd
{
    class Program
    {
        static int Main(string[] args)
        {
            Global.checkAndMakeDefaultDirectory();

            Validate validate = new Validate_2_DLP_Server();
            return validate.validate();
        }
    }
}
