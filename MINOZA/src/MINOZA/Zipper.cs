using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace MINOZA
{
	/// <summary>
	/// Told how a zip run goes: the totals first, then each file as it starts, its bytes as they
	/// are done, and each finished file.
	/// </summary>
	public interface IZipProgressCB
	{
		long TotalEntries { get; set; }
		long TotalBytes { get; set; }
		void PerformBytes(long bytes);
		void PerformEntry();
		void Processing(string filename);
	}

	/// <summary>
	/// The .dsz archive of DSZip: a zip of the given files and folders, each stored as it is on
	/// disk (a secured file stays secured inside). Entries are named from the folder that holds
	/// each given path, so C:\a\b (a folder) gives b/..., and C:\a\x.txt gives x.txt.
	/// </summary>
	public class Zipper
	{
		private const int BLOCK_SIZE = 65536;

		private string mZipFilename;
		private IZipProgressCB mCB;

		public Zipper(string zipFilename, IZipProgressCB cb)
		{
			mZipFilename = zipFilename;
			mCB = cb;
		}

		public void Zip(string[] paths)
		{
			List<string[]> entries = new List<string[]>();
			long total = 0;
			foreach (string path in paths)
			{
				string full = Path.GetFullPath(path);
				string parent = Path.GetDirectoryName(full.TrimEnd(Path.DirectorySeparatorChar));
				if (Directory.Exists(full))
				{
					foreach (string file in Directory.GetFiles(full, "*", SearchOption.AllDirectories))
					{
						entries.Add(new string[] { file, EntryName(parent, file) });
						total += new FileInfo(file).Length;
					}
				}
				else if (File.Exists(full))
				{
					entries.Add(new string[] { full, EntryName(parent, full) });
					total += new FileInfo(full).Length;
				}
			}

			if (mCB != null)
			{
				mCB.TotalEntries = entries.Count;
				mCB.TotalBytes = total;
			}

			if (File.Exists(mZipFilename))
			{
				File.Delete(mZipFilename);
			}
			using (ZipArchive zip = ZipFile.Open(mZipFilename, ZipArchiveMode.Create))
			{
				foreach (string[] entry in entries)
				{
					if (mCB != null)
					{
						mCB.Processing(entry[0]);
					}
					ZipArchiveEntry ze = zip.CreateEntry(entry[1]);
					ze.LastWriteTime = File.GetLastWriteTime(entry[0]);
					using (Stream output = ze.Open())
					using (FileStream input = new FileStream(entry[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						Copy(input, output);
					}
					if (mCB != null)
					{
						mCB.PerformEntry();
					}
				}
			}
		}

		/// <summary>
		/// Unpacks the archive into outputDir, keeping the folders inside it.
		/// </summary>
		public void Unzip(string outputDir)
		{
			using (ZipArchive zip = ZipFile.OpenRead(mZipFilename))
			{
				long total = 0;
				foreach (ZipArchiveEntry ze in zip.Entries)
				{
					total += ze.Length;
				}
				if (mCB != null)
				{
					mCB.TotalEntries = zip.Entries.Count;
					mCB.TotalBytes = total;
				}

				foreach (ZipArchiveEntry ze in zip.Entries)
				{
					string target = Path.Combine(outputDir, ze.FullName.Replace('/', Path.DirectorySeparatorChar));
					if (mCB != null)
					{
						mCB.Processing(target);
					}
					if (ze.FullName.EndsWith("/"))
					{
						Directory.CreateDirectory(target);
					}
					else
					{
						Directory.CreateDirectory(Path.GetDirectoryName(target));
						using (Stream input = ze.Open())
						using (FileStream output = new FileStream(target, FileMode.Create))
						{
							Copy(input, output);
						}
						File.SetLastWriteTime(target, ze.LastWriteTime.DateTime);
					}
					if (mCB != null)
					{
						mCB.PerformEntry();
					}
				}
			}
		}

		private void Copy(Stream input, Stream output)
		{
			byte[] buffer = new byte[BLOCK_SIZE];
			int n;
			while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, n);
				if (mCB != null)
				{
					mCB.PerformBytes(n);
				}
			}
		}

		private static string EntryName(string parent, string file)
		{
			string name = (parent == null) ? file : file.Substring(parent.Length).TrimStart(Path.DirectorySeparatorChar);
			return name.Replace(Path.DirectorySeparatorChar, '/');
		}
	}
}
