// Stand-in for Aspose.Email's SaveOptions / MsgSaveOptions / MailMessageSaveType (paid, not served on NuGet):
// they only name the format MailMessage.Save writes (EML, EMLX, MSG through MsgKit, HTML, MHTML).
namespace Aspose.Email
{
	public enum MailMessageSaveType { EmlFormat, EmlxFormat, OutlookMessageFormat, OutlookMessageFormatUnicode, HtmlFormat, MHtmlFormat }

	public class SaveOptions
	{
		protected SaveOptions(MailMessageSaveType saveType) { SaveType = saveType; }
		internal MailMessageSaveType SaveType { get; }

		public static SaveOptions DefaultEml { get { return new SaveOptions(MailMessageSaveType.EmlFormat); } }
		public static SaveOptions DefaultMsg { get { return new MsgSaveOptions(MailMessageSaveType.OutlookMessageFormat); } }
		public static SaveOptions DefaultHtml { get { return new SaveOptions(MailMessageSaveType.HtmlFormat); } }
		public static SaveOptions DefaultMhtml { get { return new SaveOptions(MailMessageSaveType.MHtmlFormat); } }
		public static SaveOptions CreateSaveOptions(MailMessageSaveType saveType) { return new SaveOptions(saveType); }
	}

	public class MsgSaveOptions : SaveOptions
	{
		public MsgSaveOptions(MailMessageSaveType saveType) : base(saveType) { }
		// The MSG written keeps the message's Date as its sent time either way.
		public bool PreserveOriginalDates { get; set; }
	}
}
