// DSMessage.exe: the program that the first commit starts (DSUI, DSAgent, DSAgentUtil, as
// `DSMessage.exe Msg "<text>"`) to tell the user why it stops, and does not hold. The shortest
// program that shows that text in a message box; any other arguments are shown as they are given.
using System;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        int first = args.Length > 0 && args[0] == "Msg" ? 1 : 0;
        MessageBox.Show(string.Join(" ", args, first, args.Length - first), "DSMessage");
    }
}
