// Stand-in for MailBee.NET's MailBee.ImapMail.Imap, Folder and FolderCollection (paid, not served on NuGet):
// a replacement on MailKit for the members this app calls.
using System.Collections.Generic;
using MailKit;
using MailKit.Security;

namespace MailBee.ImapMail
{
	public class Imap
	{
		MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();
		string host;
		int port;
		IMailFolder selected;

		// Port 993 means TLS at once; any other port starts in plain text (StartTls upgrades it).
		public bool Connect(string serverName, int port)
		{
			host = serverName;
			this.port = port;
			client.Connect(serverName, port, port == 993 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
			return true;
		}

		public bool StartTls()
		{
			client.Disconnect(true);
			client.Connect(host, port, SecureSocketOptions.StartTls);
			return true;
		}

		// False when the server refuses the name or password.
		public bool Login(string accountName, string password)
		{
			try
			{
				client.Authenticate(accountName, password);
				return true;
			}
			catch (AuthenticationException)
			{
				return false;
			}
		}

		public void Disconnect()
		{
			if (client.IsConnected)
				client.Disconnect(true);
			selected = null;
		}

		// Every folder of the mailbox, each by its full name.
		public FolderCollection DownloadFolders()
		{
			FolderCollection folders = new FolderCollection();
			foreach (IMailFolder f in client.GetFolders(client.PersonalNamespaces[0], false))
				folders.Add(new Folder(f.FullName, f.DirectorySeparator.ToString()));
			return folders;
		}

		public bool SelectFolder(string folderName)
		{
			IMailFolder f = client.GetFolder(folderName);
			f.Open(FolderAccess.ReadWrite);
			selected = f;
			return true;
		}

		public int MessageCount
		{
			get { return selected == null ? 0 : selected.Count; }
		}

		// index: the IMAP sequence number (from 1), or the UID when indexIsUid.
		public MailBee.Mime.MailMessage DownloadEntireMessage(long index, bool indexIsUid)
		{
			MimeKit.MimeMessage m = indexIsUid ? selected.GetMessage(new UniqueId((uint)index)) : selected.GetMessage((int)index - 1);
			return new MailBee.Mime.MailMessage(m);
		}
	}

	public class Folder
	{
		internal Folder(string name, string delimiter)
		{
			Name = name;
			Delimiter = delimiter;
		}

		public string Name { get; }
		public string Delimiter { get; }
	}

	public class FolderCollection : List<Folder>
	{
	}
}
