/*
 * Hosts a MyWebBrowser control in a form, navigates it to a given URL and raises CloseEvent once
 * the form has closed. initForm supplies the DSFormLib that changeLanguage uses, so it has to run
 * before any language change.
 */
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.web {
  public partial class DLPBrowser : Form, ILanguageForm {
    private DSFormLib dsLib;
    private Thread ownerThread;
    public delegate void CloseHandler();
    public event CloseHandler CloseEvent;

    public DLPBrowser() {
      this.InitializeComponent();
    }

    public void initForm(DSFormLib  lib) {
      this.dsLib = lib;
      dsLib.RTLComponent(this);
    }

    /// <summary>
    /// Reapplies localized resources to the form and its components and then applies the
    /// right-to-left layout again.
    /// </summary>
    void ILanguageForm.changeLanguage(CultureInfo info) {
      if (ownerThread != null) {
        this.ownerThread.CurrentCulture = info;
        this.ownerThread.CurrentUICulture = info;

      }
      ComponentResourceManager resources = new ComponentResourceManager(typeof(DLPBrowser));
      resources.ApplyResources(this, "$this");
      this.dsLib.ApplyResouce(this, resources);
      this.dsLib.ApplyResouce(this.components, resources);
      this.dsLib.RTLComponent(this);
    }

    public void setVisible(bool isVisible) {
      this.Visible = isVisible;
    }

    public void browseURL(string url) {
      this.webBrowser1.Navigate(url);
    }

    private void DLPBrowser_FormClosed(object sender, FormClosedEventArgs e) {
      if (CloseEvent != null) {
        // Subscribers are notified only after the form has already closed.
        CloseEvent.Invoke();
      }
    }
  }
}
