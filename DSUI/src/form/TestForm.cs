/*
 * A small fixed-size window whose single button closes it; it keeps no state.
 */
using System;
using System.Windows.Forms;

namespace DSUI.com.lanmeno.dsclient.ui.form
{
    public partial class TestForm : Form
    {
        public TestForm()
        {
            InitializeComponent();
        }

       

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
