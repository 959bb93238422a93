using Foundation;
using AppKit;
using Aspose.Email;
using Aspose.Words;
using Aspose.Words.Replacing;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Identity.Client;
using System.Runtime.CompilerServices;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Dropbox.Api.Files;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        public void BringWindowFront()
        {
            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
        }
    }
}
