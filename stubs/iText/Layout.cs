// Stand-in for iText 7's layout module (AGPL/commercial, not served here): the members this app calls to write
// one line of text (the trial watermark) onto a PDF page, drawn with PDFsharp through the stand-in kernel above.
using System;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Element;
using iText.Layout.Properties;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace iText.Layout
{
	public class Document
	{
		public Document(iText.Kernel.Pdf.PdfDocument pdfDoc) { }
	}

	public class Canvas
	{
		readonly PdfCanvas canvas;

		public Canvas(PdfCanvas pdfCanvas, iText.Kernel.Pdf.PdfDocument pdfDocument, iText.Kernel.Geom.PageSize rootArea) { canvas = pdfCanvas; }

		// x, y in PDF user space (origin bottom left); the text is centred on x with its top at y (the only
		// alignments, CENTER and TOP) and turned by radAngle about that point.
		public Canvas ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment textAlign, VerticalAlignment vertAlign, float radAngle)
		{
			StubsPdf.SystemFontResolver.Install();
			var page = canvas.Page.Page;
			using var gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append);
			var font = new XFont(p.Font?.Name ?? "Helvetica", p.FontSize, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
			var size = gfx.MeasureString(p.Text, font);
			double top = page.Height.Point - y;
			if (radAngle != 0) gfx.RotateAtTransform(-radAngle * 180 / Math.PI, new XPoint(x, top));
			double left = x - size.Width / 2;
			var c = canvas.FillColor;
			var brush = new XSolidBrush(XColor.FromArgb((int)(canvas.FillOpacity * 255), c.R, c.G, c.B));
			gfx.DrawString(p.Text, font, brush, new XRect(left, top, size.Width, size.Height), XStringFormats.TopLeft);
			return this;
		}
	}
}

namespace iText.Layout.Element
{
	public class Paragraph
	{
		internal readonly string Text;
		internal PdfFont Font;
		internal float FontSize = 12;
		public Paragraph(string text) { Text = text; }
		public Paragraph SetFont(PdfFont font) { Font = font; return this; }
		public Paragraph SetFontSize(float fontSize) { FontSize = fontSize; return this; }
	}
}

namespace iText.Layout.Properties
{
	public enum TextAlignment { CENTER }
	public enum VerticalAlignment { TOP }
}
