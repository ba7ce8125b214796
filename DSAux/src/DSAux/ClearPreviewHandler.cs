/*
 * Removes the preview handler shell extension registered under the two class ids below by calling
 * ShellExtInstaller's Uninstall, and always returns 0.
 */
using System;



namespace DSAux
{
	class ClearPreviewHandler
	{

        const string PreviewGUID = "{8895b1c6-b41f-4c1c-a562-0d564250836f}"; // 叫出預覽器的, 在 DocuShare個人認領的檔案 裡面叫出Preview
        const string WJFSPreviewGUID = "{97189845-0001-0006-0001-886423509525}";


		public static int Run(string[] args)
		{
			System.Console.WriteLine("ClearPreviewHandler");

			new ShellExtInstaller("Preview Handle", PreviewGUID, WJFSPreviewGUID).Uninstall();

			return 0;
		}
	}
}
