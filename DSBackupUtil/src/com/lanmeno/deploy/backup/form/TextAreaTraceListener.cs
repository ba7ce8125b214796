/*
 * Redirects trace output into a WinForms TextBox by overriding Write and WriteLine so they append
 * to it, with WriteLine adding a newline. The base writer created by the parameterless base
 * constructor receives none of this text.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DSBackupUtil.com.lanmeno.deploy.backup.form
{
    public class TextAreaTraceListener : TextWriterTraceListener
    {
        public TextBox textBox;

        public TextAreaTraceListener(TextBox tb):base()
        {
            textBox = tb;
        }

        public override void Write(String message)
        {
            textBox.AppendText(message);
        }

        public override void WriteLine(String message)
        {
            textBox.AppendText(message + Environment.NewLine);
        }
    }
}
