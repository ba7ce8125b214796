using System.IO;
using System.Reflection;

namespace DSPatcher.com.lanmeno.dsclient.patcher.util {
	public class PatchGlobal {
		/// <summary>
		/// Holds the patcher's base directory, which is empty until checkAndMakeDefaultDirectory
		/// sets it from the assembly location and creates the .config\temp staging folder. The path
		/// helpers build on it, so they need that call first.
		/// </summary>
		public static string CurrentDirectory = "";

		
		public static void checkAndMakeDefaultDirectory(bool isClean) {
			CurrentDirectory = Path.GetDirectoryName (Assembly.GetAssembly(typeof(PatchGlobal)).Location);
			Directory.CreateDirectory (getTmpPath (""));
		}
		
		public static string getTmpPath(string filename)
		{
			return CurrentDirectory + @"\.config\temp\" + filename;
		}

		public static string getFile(string filename)
		{
			return CurrentDirectory + @"\" + filename;
		}
	}
}
