// Plain stand-in for Aspose.Email.Storage.Pst (PersonalStorage, FolderInfo): no served package writes PST files.
// It writes no PST: the ".pst" path becomes a folder, each PST folder a sub-folder of it, and each added message
// an Outlook .msg file (1.msg, 2.msg, ... written through MsgKit) in its folder, so every message and its folder
// are kept and can be opened.
using System;
using System.IO;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
	public enum FileFormatVersion { Ansi, Unicode }

	public enum StandardIpmFolder { Inbox, DeletedItems, Outbox, SentItems, Drafts, Appointments, Contacts, Tasks, Notes, Journal }

	public class PersonalStorage : IDisposable
	{
		PersonalStorage(string path) { RootFolder = new FolderInfo(path, ""); }

		public static PersonalStorage Create(string fileName, FileFormatVersion version)
		{
			return new PersonalStorage(fileName);
		}

		public FolderInfo RootFolder { get; }

		public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder defaultFolder)
		{
			return RootFolder.AddSubFolder(name);
		}

		public void Dispose() { }
	}

	public class FolderInfo
	{
		readonly string path;
		int count = -1;

		internal FolderInfo(string path, string displayName)
		{
			this.path = path;
			DisplayName = displayName;
			Directory.CreateDirectory(path);
		}

		public string DisplayName { get; }

		// A folder name may not hold the path separator: '/' and '\' become '_'.
		public FolderInfo AddSubFolder(string name)
		{
			return new FolderInfo(Path.Combine(path, name.Replace('/', '_').Replace('\\', '_')), name);
		}

		public FolderInfo GetSubFolder(string name)
		{
			var sub = Path.Combine(path, name.Replace('/', '_').Replace('\\', '_'));
			return Directory.Exists(sub) ? new FolderInfo(sub, name) : null;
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
