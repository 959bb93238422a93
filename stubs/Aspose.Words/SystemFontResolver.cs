// Not a stand-in: the font source for the PDFsharp pages the Aspose.Words and iText stand-ins write. PDFsharp 6
// finds no fonts by itself on Linux, so every family is served from DejaVu Sans under /usr/share/fonts (package
// fonts-dejavu-core).
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace StubsPdf
{
	internal class SystemFontResolver : IFontResolver
	{
		internal static void Install()
		{
			lock (typeof(SystemFontResolver))
				if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new SystemFontResolver();
		}

		public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
			=> new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans");

		public byte[] GetFont(string faceName)
			=> File.ReadAllBytes(Directory.EnumerateFiles("/usr/share/fonts", faceName + ".ttf", SearchOption.AllDirectories).First());
	}
}
