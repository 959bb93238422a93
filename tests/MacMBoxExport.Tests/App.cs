using System;
using System.IO;
using System.Linq;
using AppKit;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MacMBoxExport.Tests
{
	// Runs the program as its start does (MainClass.Main: storyboard, AppDelegate, ViewDidLoad, main loop),
	// fed with the stand-in's commands, under a HOME of its own; returns what the window printed.
	public static class App
	{
		public const string Password = "Test-Pass1";
		public static string Home;

		public static string NewHome()
		{
			Home = Path.Combine(Path.GetTempPath(), "talsatix-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Home, "Desktop"));
			// HOME and Home are shared by the whole process, so tests run one at a time under the
			// assembly attribute above.
			Environment.SetEnvironmentVariable("HOME", Home);
			return Home;
		}

		public static string Run(params string[] commands)
		{
			// Only the first Run of a test without NewHome makes a HOME. Later runs reuse it, so
			// tokens and files left by one Run are seen by the next.
			if (Home == null)
				NewHome();
			var output = new StringWriter();
			// Run returns only after Main has taken every command, ending at the closing quit.
			NSApplication.Input = new StringReader(string.Join("\n", commands) + "\nquit\n");
			NSApplication.Output = TextWriter.Synchronized(output);
			MainClass.Main(new string[0]);
			return output.ToString();
		}

		// the commands that sign in to the source mailbox and wait for the folder tree
		public static string[] SignIn(string user, string password = Password)
		{
			// The waits allow up to 60 seconds for the connection, then for the folder tree.
			return new[] { "click SourceList", "set Tab1Email " + user, "set Tab1Pass " + password,
				"click Tab1LoginButton", "wait Tab1ConnectionStatusText Connected 60",
				"wait Tab2WaitMessage2 complete 60" };
		}

		public static string[] Then(this string[] first, params string[] more)
		{
			return first.Concat(more).ToArray();
		}

		public static string LogFolder => Path.Combine(Home, "Desktop", "TalsaTix", Constants.PRODUCTNAMEDIR);
	}

	// The test mailboxes on the local Dovecot of stubs/services/start: any user signs in with App.Password.
	public static class Mailbox
	{
		public static string NewUser(string name, string domain = "gmx.com")
		{
			return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@" + domain;
		}

		public static ImapClient Connect(string user)
		{
			var client = new ImapClient();
			// TLS from the start on port 993. The tests expect this name to reach the local
			// Dovecot.
			client.Connect("imap.gmx.com", 993, SecureSocketOptions.SslOnConnect);
			client.Authenticate(user, App.Password);
			return client;
		}

		public static MimeMessage Message(string subject, string body, DateTime date, string from = "sender@example.com", string attachment = null)
		{
			var message = new MimeMessage();
			message.From.Add(MailboxAddress.Parse(from));
			message.To.Add(MailboxAddress.Parse("receiver@example.com"));
			message.Subject = subject;
			message.Date = date;
			var builder = new BodyBuilder { TextBody = body, HtmlBody = "<p>" + body + "</p>" };
			if (attachment != null)
				builder.Attachments.Add(attachment, System.Text.Encoding.UTF8.GetBytes("attached " + attachment));
			message.Body = builder.ToMessageBody();
			return message;
		}

		// appends the messages to the folder (a path with '/'), making it first
		public static void Append(string user, string folder, params MimeMessage[] messages)
		{
			using (var client = Connect(user))
			{
				IMailFolder target = client.Inbox;
				if (folder != "INBOX")
				{
					// Other folders are built under the first personal namespace, one level per
					// '/' segment, reusing a level that already exists.
					target = client.GetFolder(client.PersonalNamespaces[0]);
					foreach (string part in folder.Split('/'))
					{
						var existing = target.GetSubfolders().FirstOrDefault(f => f.Name == part);
						target = existing ?? target.Create(part, true);
					}
				}
				foreach (var message in messages)
					target.Append(message);
				client.Disconnect(true);
			}
		}

		public static MimeMessage[] Messages(string user, string folder)
		{
			using (var client = Connect(user))
			{
				var f = client.GetFolder(folder);
				f.Open(FolderAccess.ReadOnly);
				// Every message, in folder order.
				var list = Enumerable.Range(0, f.Count).Select(i => f.GetMessage(i)).ToArray();
				client.Disconnect(true);
				return list;
			}
		}
	}
}
