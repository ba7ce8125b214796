namespace MINOZA.Headers
{
	/// <summary>
	/// The kind of payload a DT file header carries. The callers name the same kinds in several
	/// ways, so names that stand for one kind share its value. Values 0 to 9 are in the order the
	/// property page labels them (standard, FreeView, FreeView with ACL, DS55 reader, DS55 writer,
	/// DMP, MOSS, FreeView 3, ADP, ADP 2). INVALID is what a reader reports for a file that is not
	/// secured.
	/// </summary>
	public enum DT_PAYLOAD_TYPE
	{
		DT_PAYLOAD_TYPE_INVALID = -1,

		NONE = 0,
		DT_PAYLOAD_NONE = NONE,
		STD_FILE = NONE,
		PayloadType_0 = NONE,
		DT_PAYLOAD_ENC_FILE = NONE,

		FREEVIEW = 1,
		FV_FILE = FREEVIEW,

		FREEVIEW_ACL = 2,
		FV_FILE2 = FREEVIEW_ACL,

		DS55_READER = 3,

		DS55 = 4,
		DT_PAYLOAD_CUSTOM_DS56 = DS55,

		FILE_BASE_LOCAL = 5,

		MOSS_FILE = 6,
		PayloadType_Regular = MOSS_FILE,

		FREEVIEW_3 = 7,
		FV_FILE3 = FREEVIEW_3,

		ADP_FILE = 8,
		ADP_FILE2 = 9,

		OBJECT_APP_CONTROL = 10,
		OBJECT_EXCEPT_CONTROL = 11,
		OBJECT_EXCEPT_CONTROL_V2 = 12,

		DSD_NEW_FILE = 13,
		DSD_MODIFIED_FILE = 14,

		DT_PAYLOAD_FILE = 15,
		DT_PAYLOAD_COMP_FILE = 16,
		DT_PAYLOAD_DIRECTORY = 17,
		DT_PAYLOAD_MAIL = 18,

		DT_PAYLOAD_TYPE_SECUMEM = 19,
		DT_PAYLOAD_TYPE_VIEWMEM = 20,
		DT_PAYLOAD_TYPE_VIEWMEM_REMOTE = 21
	}
}
