// Plain stand-in for Aspose.Email.Storage.Pst (PersonalStorage, FolderInfo): no served package writes PST files.
// It writes no PST: the ".pst" path becomes a folder, each PST folder a sub-folder of it, and each added message
// an Outlook .msg file (1.msg, 2.msg, ... written through MsgKit) in its folder, so every message and its folder
// are kept and can be opened.
using System;
using System.IO;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
	public enum FileFormatVersion { Unicode }

	public class PersonalStorage : IDisposable
	{
		PersonalStorage(string path) { RootFolder = new FolderInfo(path); }

		public static PersonalStorage Create(string fileName, FileFormatVersion version)
		{
			return new PersonalStorage(fileName);
		}

		public FolderInfo RootFolder { get; }

		public void Dispose() { }
	}

	public class FolderInfo
	{
		readonly string path;
		int count = -1;

		internal FolderInfo(string path)
		{
			this.path = path;
			Directory.CreateDirectory(path);
		}

		public FolderInfo AddSubFolder(string name)
		{
			return new FolderInfo(SubPath(name));
		}

		public FolderInfo GetSubFolder(string name)
		{
			var sub = SubPath(name);
			return Directory.Exists(sub) ? new FolderInfo(sub) : null;
		}

		// A folder name may not hold the path separator: '/' and '\' become '_'.
		string SubPath(string name)
		{
			return Path.Combine(path, name.Replace('/', '_').Replace('\\', '_'));
		}

		// Writes the message as the folder's next N.msg and returns that file's name as its entry id.
		public string AddMessage(MapiMessage message)
		{
			string fileName;
			lock (this)
			{
				if (count < 0) count = Directory.GetFiles(path, "*.msg").Length;
				do fileName = Path.Combine(path, (++count) + ".msg"); while (File.Exists(fileName));
				File.Create(fileName).Dispose();
			}
			message.SaveMsg(fileName);
			return Path.GetFileName(fileName);
		}
	}
}
