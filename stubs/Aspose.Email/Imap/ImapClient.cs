// Stand-in for Aspose.Email's Aspose.Email.Clients.Imap.ImapClient and its folder and paging types (paid, not
// served on NuGet): a replacement on MailKit for the members this app calls.
using System;
using System.Collections.Generic;
using MailKit;
using MailKit.Security;

namespace Aspose.Email.Clients.Imap
{
	public class ImapClient : IDisposable
	{
		MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();
		string host, username, password;
		int port;
		IMailFolder selected;

		// Connects and logs in at once, so a refused sign-in throws here, where the app's callers catch it
		// and pick their alert; CurrentConnection reconnects when the connection was lost.
		public ImapClient(string host, int port, string username, string password)
		{
			this.host = host;
			this.port = port;
			this.username = username;
			this.password = password;
			CurrentConnection.ToString();
		}

		public SecurityOptions SecurityOptions { get; set; } = SecurityOptions.Auto;

		// Milliseconds.
		public int Timeout
		{
			get { return client.Timeout; }
			set { client.Timeout = value; }
		}

		// The OAuth token the client signs in with; none for a password sign-in.
		public string AccessToken { get; }

		public MailKit.Net.Imap.ImapClient CurrentConnection
		{
			get
			{
				if (!client.IsConnected)
				{
					SecureSocketOptions o = SecurityOptions == SecurityOptions.SSLImplicit || port == 993 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable;
					client.Connect(host, port, o);
				}
				if (!client.IsAuthenticated)
					client.Authenticate(username, password);
				return client;
			}
		}

		public string Delimiter
		{
			get { return CurrentConnection.PersonalNamespaces[0].DirectorySeparator.ToString(); }
		}

		// The folders at the top of the mailbox.
		public ImapFolderInfoCollection ListFolders()
		{
			return Infos(CurrentConnection.GetFolder(CurrentConnection.PersonalNamespaces[0]));
		}

		// The folders right under parentFolder.
		public ImapFolderInfoCollection ListFolders(string parentFolder, bool loadFullInfo)
		{
			return Infos(CurrentConnection.GetFolder(parentFolder));
		}

		// Each with its message count (LIST-STATUS, or a STATUS per folder where the server lacks it).
		ImapFolderInfoCollection Infos(IMailFolder parent)
		{
			ImapFolderInfoCollection infos = new ImapFolderInfoCollection();
			foreach (IMailFolder f in parent.GetSubfolders(StatusItems.Count, false))
				infos.Add(new ImapFolderInfo(f.FullName, f.Count));
			return infos;
		}

		public ImapFolderInfo GetFolderInfo(string folderName)
		{
			IMailFolder f = CurrentConnection.GetFolder(folderName);
			f.Status(StatusItems.Count);
			return new ImapFolderInfo(f.FullName, f.Count);
		}

		public bool ExistFolder(string folderName)
		{
			try
			{
				CurrentConnection.GetFolder(folderName);
				return true;
			}
			catch (FolderNotFoundException)
			{
				return false;
			}
		}

		// folderName is the full name; its parent must exist.
		public void CreateFolder(string folderName)
		{
			string d = Delimiter;
			int i = folderName.LastIndexOf(d, StringComparison.Ordinal);
			IMailFolder parent = i < 0 ? CurrentConnection.GetFolder(CurrentConnection.PersonalNamespaces[0]) : CurrentConnection.GetFolder(folderName.Substring(0, i));
			parent.Create(folderName.Substring(i + 1), true);
		}

		public void SelectFolder(string folderName)
		{
			IMailFolder f = CurrentConnection.GetFolder(folderName);
			f.Open(FolderAccess.ReadWrite);
			selected = f;
		}

		public ImapFolderInfo CurrentFolder
		{
			get { return selected == null ? null : new ImapFolderInfo(selected.FullName, selected.Count); }
		}

		// The first page of the selected folder.
		public ImapPageInfo ListMessagesByPage(int itemsPerPage, PageSettings settings)
		{
			return ListMessagesByPage(new ImapPageInfo(0, itemsPerPage), settings);
		}

		// The page pageInfo points at (a page's NextPage), in sequence order, or reversed without AscendingSorting.
		public ImapPageInfo ListMessagesByPage(ImapPageInfo pageInfo, PageSettings settings)
		{
			IMailFolder f = selected;
			int total = f.Count;
			int from = pageInfo.PageOffset, to = Math.Min(total, from + pageInfo.ItemsPerPage) - 1;
			bool ascending = settings == null || settings.AscendingSorting;
			ImapPageInfo page = new ImapPageInfo(pageInfo.PageOffset, pageInfo.ItemsPerPage);
			page.LastPage = to >= total - 1;
			if (from > to)
				return page;
			int first = ascending ? from : total - 1 - to, last = ascending ? to : total - 1 - from;
			List<IMessageSummary> list = new List<IMessageSummary>(f.Fetch(first, last, MessageSummaryItems.UniqueId | MessageSummaryItems.Envelope | MessageSummaryItems.InternalDate));
			list.Sort((a, b) => ascending ? a.Index.CompareTo(b.Index) : b.Index.CompareTo(a.Index));
			foreach (IMessageSummary s in list)
			{
				DateTimeOffset? date = s.Envelope.Date ?? s.InternalDate;
				page.Items.Add(new ImapMessageInfo
				{
					UniqueId = s.UniqueId.Id.ToString(),
					Subject = s.Envelope.Subject ?? "",
					From = s.Envelope.From.ToString(),
					To = s.Envelope.To.ToString(),
					Date = date.HasValue ? date.Value.LocalDateTime : DateTime.MinValue
				});
			}
			return page;
		}

		public Aspose.Email.MailMessage FetchMessage(string uniqueId)
		{
			return new Aspose.Email.MailMessage(selected.GetMessage(UniqueId.Parse(uniqueId)));
		}

		public void AppendMessages(string folderName, IEnumerable<Aspose.Email.MailMessage> messages)
		{
			IMailFolder f = CurrentConnection.GetFolder(folderName);
			foreach (Aspose.Email.MailMessage m in messages)
				f.Append(m.Mime);
		}

		public void AppendMessages(string folderName, params Aspose.Email.MailMessage[] messages)
		{
			AppendMessages(folderName, (IEnumerable<Aspose.Email.MailMessage>)messages);
		}

		public void Dispose()
		{
			if (client.IsConnected)
				client.Disconnect(true);
			client.Dispose();
		}
	}

	public class ImapFolderInfo
	{
		internal ImapFolderInfo(string name, int totalMessageCount)
		{
			Name = name;
			TotalMessageCount = totalMessageCount;
		}

		// The full name, path parts joined by the delimiter.
		public string Name { get; }
		public int TotalMessageCount { get; }
	}

	public class ImapFolderInfoCollection : List<ImapFolderInfo>
	{
	}

	public class ImapMessageInfo
	{
		public string UniqueId { get; internal set; }
		public string Subject { get; internal set; }
		public string From { get; internal set; }
		public string To { get; internal set; }
		public DateTime Date { get; internal set; }
	}

	public class ImapMessageInfoCollection : List<ImapMessageInfo>
	{
	}

	public class PageSettings
	{
		public bool AscendingSorting { get; set; }
	}

	public class ImapPageInfo
	{
		internal ImapPageInfo(int pageOffset, int itemsPerPage)
		{
			PageOffset = pageOffset;
			ItemsPerPage = itemsPerPage;
		}

		internal int PageOffset { get; }
		internal int ItemsPerPage { get; }
		public ImapMessageInfoCollection Items { get; } = new ImapMessageInfoCollection();
		public bool LastPage { get; internal set; }
		public ImapPageInfo NextPage
		{
			get { return new ImapPageInfo(PageOffset + ItemsPerPage, ItemsPerPage); }
		}
	}
}
