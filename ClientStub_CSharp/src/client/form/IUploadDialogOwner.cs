/*
 * Contract for an object that runs an upload off the calling thread, starts or cancels it, and
 * reports progress and completion through two events typed by the delegates below.
 */
using System.Windows.Forms;

namespace ClientStub_CSharp.com.lanmeno.clientstub.client.form
{
    /// <summary>
	/// UploadDialog的主。处理上载子线程发生的事件。
	/// </summary>
	public interface IUploadDialogOwner
	{
	    event UploadProgressChangedEventHandler uploadProgressChangedEventHandler;
	    event UploadFileCompletedEventHandler uploadFileCompletedEventHandler;
	    
	    void uploadAsync();
	    void cancelAsync();
	}
	
	public delegate void UploadProgressChangedEventHandler(object sender, UploadProgressChangedEventArgs e);
    public delegate void UploadFileCompletedEventHandler(object sender, UploadFilecompletedEventArgs e);
}
