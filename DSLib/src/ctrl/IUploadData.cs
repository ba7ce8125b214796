/*
 * Adds to IData an upload-progress hook that by default ignores progress and returns false.
 */
namespace DSLib.com.lanmeno.dslib.form.ctrl
{
	public class IUploadData : IData
	{
		public IUploadData(DSFormLib lib)
			: base(lib)
		{
		}

		public virtual bool uploadProgressChange(long uploadBytes, long totalBytes, int progressPercentage)
		{
			return false;
		}
	}
}
