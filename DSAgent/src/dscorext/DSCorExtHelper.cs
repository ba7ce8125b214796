/*
 * Forwards command strings, by reflection, to a static type loaded at runtime from DSCorExt.dll.
 * The static constructor resolves the type and its two methods once, and both wrappers invoke them
 * with a null target.
 */
using System;
using System.Text;
using System.Reflection;

using DSShared.com.lanmeno.dsclient.util;

namespace DSAgent.com.lanmeno.dsclient.dscorext {
	static class DSCorExtHelper {
		static Type dsCorExtClass;
		static MethodInfo processCmdMethod;
		static MethodInfo debugCmdMethod;

		static DSCorExtHelper() {
			try {
				// If the load or a lookup throws, the exception is only logged, and the fields
				// keep whatever was assigned before the throw.
				dsCorExtClass = Assembly.LoadFrom(Global.getWorkingDirFile("DSCorExt.dll")).GetType("DSCorExt.Commander");
				processCmdMethod = dsCorExtClass.GetMethod("ProcessCmd");
				debugCmdMethod = dsCorExtClass.GetMethod("DebugCmd");
			} catch (Exception e) {
				Logger.getInstance().logException(e);
			}
		}

		public static int ProcessCmd(string cmd, out string result) {
			StringBuilder sb = new StringBuilder();
			// The builder is the invoked method's second argument; result is whatever text it
			// holds after the call. The return value is unboxed as int.
			Object[] arg1 = new object[2] { cmd, sb };
			Object tmp = processCmdMethod.Invoke(null, arg1);
			result = sb.ToString();
			return (int)tmp;
		}

		public static void DebugCmd(string cmd) {
			Object[] arg1 = new object[1] { cmd };
			debugCmdMethod.Invoke(null, arg1);
		}
	}
}
