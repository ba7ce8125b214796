namespace MINOZA.FileFormats.LFS
{
	/// <summary>
	/// How a container is opened: READ and WRITE open an existing one (WRITE rewrites headers in
	/// place), CREATE makes a new one.
	/// </summary>
	internal enum LFS_ACCESS_MODE
	{
		READ,
		WRITE,
		CREATE
	}

	/// <summary>
	/// The way data passes a stream: UP from the disk (decrypt), DOWN to the disk (encrypt). The
	/// streams raise UP/DOWN and the callbacks test Decrypt/Encrypt, so both names stand for one
	/// value.
	/// </summary>
	internal enum TransformDirection
	{
		UP = 0,
		Decrypt = UP,
		DOWN = 1,
		Encrypt = DOWN
	}

	/// <summary>
	/// Turns input into output (a new array of the same length) for the stream offset of its first
	/// byte.
	/// </summary>
	internal delegate void TransformCallback(TransformDirection direct, byte[] blockheader, byte[] input, ref byte[] output, long offset);

	/// <summary>
	/// The cipher named in a DT file header.
	/// </summary>
	internal enum DT_ALGORITHM
	{
		ShiftSEAL = 0
	}

	/// <summary>
	/// The regions of the checkpoint (Log), in the order they are stored.
	/// </summary>
	internal enum REGION_ID
	{
		CheckPointRegion = 0,
		StreamRegion = 1,
		ExtentsRegion = 2
	}

	/// <summary>
	/// Told once for every block that is processed.
	/// </summary>
	public interface IProgressCB
	{
		void PerformStep();
	}
}
