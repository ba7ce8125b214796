/*
 * Holds a group's name and ID as two public string fields.
 */
namespace DSLib.com.lanmeno.dslib.form.ctrl
{
	public class GroupInfo
	{
		public string Name;

		public string ID;
	}
}
