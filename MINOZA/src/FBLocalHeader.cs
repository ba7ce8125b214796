/*
 * Tags a file with the FILE_BASE_LOCAL payload type while carrying no payload bytes: Parse ignores
 * its input, GetBytes returns an empty array and the length is 0.
 */
namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// FileBase Local ヘッダ
	/// 保護対象ファイルは、FBLocal で作成された主基地局以外では
	/// アクセスすることが出来なくなります。
	/// また保護対象ファイルはファイル管理暗号の拡張子を保持するため
	/// 新規にファイルを作成する機能はありません。
	/// </summary>
	public class FBLocalHeader : DTCustomFileHeader
	{
		/// <summary>
		/// Only this type tag tells this header apart from the empty one.
		/// </summary>
		public override DT_PAYLOAD_TYPE GetPayloadType()
		{
			return DT_PAYLOAD_TYPE.FILE_BASE_LOCAL;
		}

		public override void Parse(byte[] data)
		{
			//
			// このヘッダにペイロードは無し
			//
		}

		public override byte[] GetBytes()
		{
			//
			// このヘッダにペイロードは無し
			//
			return new byte[0];
		}

		public override int GetPayloadLength()
		{
			//
			// このヘッダにペイロードは無し
			//
			return 0;
		}
	}
}
