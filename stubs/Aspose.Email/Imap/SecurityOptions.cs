// Stand-in for Aspose.Email's Aspose.Email.Clients.SecurityOptions (paid, not served on NuGet): the values this
// app sets on its IMAP clients.
namespace Aspose.Email.Clients
{
	public enum SecurityOptions
	{
		// TLS at once on port 993, else STARTTLS when the server offers it.
		Auto,
		// TLS at once.
		SSLImplicit
	}
}
