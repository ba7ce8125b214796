/*
 * Turns the rows selected in an ObjectListView into a file-drop data object holding their full
 * paths, so dragging them out offers only a copy of those files.
 */
using BrightIdeasSoftware;
using DSLib.com.lanmeno.dslib.form.ctrl;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.ctrl
{
	public class FileDragSource : SimpleDragSource
	{
		protected override object CreateDataObject(BrightIdeasSoftware.ObjectListView olv)
		{
			string[] files = new string[olv.SelectedObjects.Count];
			int index = 0;
			// Each selected object is cast to IData, so any other object type in the list throws
			// here.
			foreach (IData selectedObject in olv.SelectedObjects)
			{
				files[index++] = selectedObject.fileInfo.FullName;
			}
			return new DataObject(DataFormats.FileDrop, files);
		}

		public override DragDropEffects GetAllowedEffects(object data)
		{
			return DragDropEffects.Copy;
		}
	}
}
