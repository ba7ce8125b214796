using System.Windows.Forms;
using System.Management;
using DSShared.com.lanmeno.dsclient.util;

namespace DSShared.com.lanmeno.dsclient.device
{
    /// <summary>
    /// Handler signature for drive detector events, following the standard sender-plus-arguments
    /// pattern.
    /// </summary>
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}
