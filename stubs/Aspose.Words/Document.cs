// Stand-in for Aspose.Words (paid, not served on NuGet): the members this app calls, a Document read from an HTML
// stream and saved as PDF (the HTML's text laid out in wrapped lines on A4 pages with PDFsharp), as Text (the text
// HtmlAgilityPack reads from the HTML, entities decoded) or as Doc. No served package writes the Word 97 binary
// format, so Doc writes the same text as an RTF document under the .doc name, which Word and LibreOffice open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Words
{
	public enum SaveFormat { Doc, Pdf, Text }

	public class LoadOptions
	{
		public Encoding Encoding { get; set; }
	}

	public class Document
	{
		readonly string text;

		public Document(Stream stream, LoadOptions loadOptions)
		{
			if (stream.CanSeek) stream.Position = 0;
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			var html = new HtmlDocument();
			html.LoadHtml((loadOptions?.Encoding ?? Encoding.UTF8).GetString(ms.ToArray()));
			var sb = new StringBuilder();
			Walk(html.DocumentNode, sb);
			text = Regex.Replace(Regex.Replace(sb.ToString(), @"[ \t]*\n[ \t]*", "\n"), @"\n{3,}", "\n\n").Trim();
		}

		static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "tr", "li", "table", "ul", "ol", "h1", "h2", "h3", "h4", "h5", "h6", "blockquote", "pre", "hr", "body" };

		static void Walk(HtmlNode node, StringBuilder sb)
		{
			if (node.NodeType == HtmlNodeType.Text) { sb.Append(Regex.Replace(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text), @"\s+", " ")); return; }
			if (node.NodeType == HtmlNodeType.Comment || node.Name is "script" or "style" or "head" or "title") return;
			if (node.Name == "br") sb.Append('\n');
			bool block = Blocks.Contains(node.Name);
			if (block) sb.Append('\n');
			foreach (var child in node.ChildNodes) Walk(child, sb);
			if (block) sb.Append('\n');
			else if (node.Name is "td" or "th") sb.Append(' ');
		}

		public void Save(string fileName, SaveFormat saveFormat)
		{
			if (saveFormat == SaveFormat.Text) File.WriteAllText(fileName, text.Replace("\n", Environment.NewLine));
			else if (saveFormat == SaveFormat.Doc) File.WriteAllText(fileName, ToRtf(), Encoding.ASCII);
			else SavePdf(fileName);
		}

		string ToRtf()
		{
			var sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
			foreach (char c in text)
				sb.Append(c == '\n' ? "\\par\n" : c == '\\' || c == '{' || c == '}' ? "\\" + c : c > 127 ? "\\u" + (short)c + "?" : c.ToString());
			return sb.Append('}').ToString();
		}

		void SavePdf(string fileName)
		{
			StubsPdf.SystemFontResolver.Install();
			const double margin = 50, size = 10, lineHeight = size * 1.3;
			var pdf = new PdfDocument();
			var font = new XFont("DejaVu Sans", size, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
			XGraphics gfx = null;
			double y = 0, width = 0, bottom = 0;
			foreach (string line in text.Length > 0 ? Wrap(font) : new string[0])
			{
				if (gfx == null || y + lineHeight > bottom)
				{
					gfx?.Dispose();
					var page = pdf.AddPage();
					page.Size = PdfSharp.PageSize.A4;
					gfx = XGraphics.FromPdfPage(page);
					y = margin; width = page.Width.Point - 2 * margin; bottom = page.Height.Point - margin;
				}
				gfx.DrawString(line, font, XBrushes.Black, new XRect(margin, y, width, lineHeight), XStringFormats.TopLeft);
				y += lineHeight;
			}
			gfx?.Dispose();
			if (pdf.PageCount == 0) pdf.AddPage().Size = PdfSharp.PageSize.A4; // no content stream: PDFsharp writes an empty one as broken Flate data
			pdf.Save(fileName);
		}

		// The text's lines broken at spaces (or inside a word longer than a line) to fit the A4 width within margins.
		IEnumerable<string> Wrap(XFont font)
		{
			var measure = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards);
			double width = 595 - 100;
			foreach (string para in text.Split('\n'))
			{
				string line = "";
				foreach (string word in para.Split(' '))
				{
					string next = line.Length == 0 ? word : line + " " + word;
					if (measure.MeasureString(next, font).Width <= width) { line = next; continue; }
					if (line.Length > 0) yield return line;
					line = word;
					while (line.Length > 1 && measure.MeasureString(line, font).Width > width)
					{
						int n = line.Length - 1;
						while (n > 1 && measure.MeasureString(line.Substring(0, n), font).Width > width) n--;
						yield return line.Substring(0, n);
						line = line.Substring(n);
					}
				}
				yield return line;
			}
		}
	}
}
