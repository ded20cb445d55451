// Stand-in for the CAD application that loads the add-in; it is not a CAD system.
using System;
using System.Windows.Forms;
using DorvoRia.Core;

namespace CadStandIn
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            StandInForm form = new StandInForm(args.Length > 0 ? args[0] : null);
            AppState.Host = form;
            Application.Run(form);
        }
    }
}
