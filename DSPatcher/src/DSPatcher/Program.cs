using System;
using DSPatcher.com.lanmeno.dsclient.patcher;
using DSPatcher.com.lanmeno.dsclient.patcher.util;
using Mono.Options;

namespace DSPatcher {
    /// <summary>
    /// DSPatcher --pdb: the debug symbols of this agent version; --auto: its patch files. Both
    /// come from the management server of DSSetting.ini into the program folder; a file they
    /// replace is kept as &lt;file&gt;.patch.N. Exit 0 done, 1 wrong arguments, 2 failed.
    /// </summary>
    static class Program {
        static int Main(string[] args) {
            PatchGlobal.checkAndMakeDefaultDirectory (false);

            bool pdb = false, auto = false, help = false;
            OptionSet options = new OptionSet {
                { "pdb", "patch the debug symbols of this agent version", v => pdb = v != null },
                { "auto", "patch the files of this agent version", v => auto = v != null },
                { "h|help", "show this help", v => help = v != null },
            };
            try {
                if (options.Parse (args).Count > 0 || (!pdb && !auto)) {
                    help = true;
                }
            } catch (OptionException e) {
                Console.WriteLine (e.Message);
                help = true;
            }
            if (help) {
                Console.WriteLine ("usage: DSPatcher.exe --pdb | --auto");
                options.WriteOptionDescriptions (Console.Out);
                return 1;
            }

            try {
                if (pdb) {
                    PdbsCtrl ctrl = new PdbsCtrl ();
                    ctrl.initPatch ();
                    ctrl.doPatch_CurrentVer ();
                }
                if (auto) {
                    AutoPatchCtrl ctrl = new AutoPatchCtrl ();
                    ctrl.initPatch ();
                    ctrl.doPatch_CurrentVer ();
                }
                return 0;
            } catch (Exception e) {
                Console.WriteLine (e.Message);
                Logger.getInstance ().logException (e);
                return 2;
            }
        }
    }
}
