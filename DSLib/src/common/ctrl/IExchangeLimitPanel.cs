/*
 * What the exchange limit panel needs from its owner: a key read from a host key file, the owning
 * form and watermark templates.
 */
using DSLib.com.lanmeno.dslib.form.ctrl;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.common.ctrl
{
    public interface IExchangeLimitPanel
    {
        String getKeyFromHostKeyFile(String filename);
        Form getOwnerForm();
        List<String> listWMTemplate();
    }
}
