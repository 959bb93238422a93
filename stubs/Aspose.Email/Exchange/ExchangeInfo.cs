// Stand-in for Aspose.Email's Exchange info classes (Aspose.Email is paid and not served on NuGet, and there is
// no Exchange server here): plain holders filled by the local-folder mailbox of EWSClient.cs.
using System.Collections.Generic;

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeFolderInfo
    {
        public string Uri { get; set; }
        public string DisplayName { get; set; }
        public int TotalCount { get; set; }
    }

    public class ExchangeFolderInfoCollection : List<ExchangeFolderInfo>
    {
    }

    public class ExchangeMailboxInfo
    {
        /// <summary>
        /// Only RootUri exists here; Aspose's class also carries InboxUri and other folder URIs.
        /// </summary>
        public string RootUri { get; set; }
    }

    public class ExchangeMessageInfo
    {
        public string UniqueUri { get; set; }
    }

    public class ExchangeMessageInfoCollection : List<ExchangeMessageInfo>
    {
    }
}
