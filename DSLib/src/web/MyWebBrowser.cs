using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.web {
  /// <summary>
  /// DLPBrowser's page view: a WebBrowser of its own, set up by DLPBrowser's Designer code.
  /// </summary>
  public class MyWebBrowser : WebBrowser {
  }
}
