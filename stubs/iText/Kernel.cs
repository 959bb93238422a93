// Stand-in for iText 7's kernel (AGPL/commercial, not served here): the members this app calls to attach files
// to a PDF and to watermark its pages, as a replacement on PDFsharp. Attachments become real embedded files (an
// /EmbeddedFiles name tree under the catalog's /Names); drawing goes onto the pages when iText.Layout.Canvas shows text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Sharp = PdfSharp.Pdf;

namespace iText.Kernel.Pdf
{
	public enum PdfVersion { PDF_2_0 = 20 }

	public class WriterProperties
	{
		internal PdfVersion? Version;
		public WriterProperties SetPdfVersion(PdfVersion version) { Version = version; return this; }
	}

	public class PdfReader
	{
		internal readonly string Path;
		public PdfReader(string filename) { Path = filename; }
	}

	public class PdfWriter
	{
		internal readonly string Path;
		internal readonly WriterProperties Properties;
		public PdfWriter(string filename) : this(filename, new WriterProperties()) { }
		/// <summary>
		/// Only the path is stored in this stub, and the file is first written in
		/// PdfDocument.Close, unlike iText, which opens the output file when the writer is made.
		/// </summary>
		public PdfWriter(string filename, WriterProperties properties) { Path = filename; Properties = properties; }
	}

	public class PdfResources { }

	public class PdfStream { }

	public class PdfPage
	{
		internal readonly Sharp.PdfPage Page;
		internal PdfPage(Sharp.PdfPage page) { Page = page; }
		/// <summary>
		/// The stream returned is empty and attached to nothing in this stub, unlike iText, which
		/// inserts a new content stream ahead of the page's existing ones.
		/// </summary>
		public PdfStream NewContentStreamBefore() => new PdfStream();
	}

	public class PdfDocument
	{
		internal readonly Sharp.PdfDocument Doc;
		readonly PdfWriter writer;
		readonly SortedDictionary<string, PdfReference> attachments = new SortedDictionary<string, PdfReference>(StringComparer.Ordinal);

		public PdfDocument(PdfReader reader, PdfWriter writer)
		{
			Doc = PdfSharp.Pdf.IO.PdfReader.Open(reader.Path, PdfDocumentOpenMode.Modify);
			this.writer = writer;
		}

		public int GetNumberOfPages() => Doc.PageCount;
		public PdfPage GetPage(int pageNum) => new PdfPage(Doc.Pages[pageNum - 1]);
		public PdfPage GetFirstPage() => GetPage(1);
		public iText.Kernel.Geom.PageSize GetDefaultPageSize() => iText.Kernel.Geom.PageSize.A4;

		public void AddFileAttachment(string key, Filespec.PdfFileSpec fs) { attachments[key] = fs.Dict.Reference; }

		public void Close()
		{
			if (attachments.Count > 0)
			{
				var names = new Sharp.PdfArray(Doc);
				foreach (var a in attachments) { names.Elements.Add(new Sharp.PdfString(a.Key, Sharp.PdfStringEncoding.Unicode)); names.Elements.Add(a.Value); }
				var tree = new Sharp.PdfDictionary(Doc);
				tree.Elements["/Names"] = names;
				var catalogNames = Doc.Internals.Catalog.Elements.GetDictionary("/Names") ?? new Sharp.PdfDictionary(Doc);
				catalogNames.Elements["/EmbeddedFiles"] = tree;
				Doc.Internals.Catalog.Elements["/Names"] = catalogNames;
			}
			if (writer.Properties.Version != null) Doc.Version = (int)writer.Properties.Version;
			Doc.Save(writer.Path);
			Doc.Close();
		}
	}
}

namespace iText.Kernel.Pdf.Filespec
{
	public class PdfFileSpec
	{
		internal Sharp.PdfDictionary Dict;

		// The file's bytes as an /EmbeddedFile stream and its /Filespec dictionary, both indirect objects of doc.
		public static PdfFileSpec CreateEmbeddedFileSpec(PdfDocument doc, byte[] fileStore, string description, string fileDisplay, object mimeType, object fileParameter, object afRelationshipValue)
		{
			// mimeType, fileParameter and afRelationshipValue are ignored in this stub, unlike
			// iText, which writes them into the stream and file specification.
			var d = doc.Doc;
			var file = new Sharp.PdfDictionary(d);
			file.Elements.SetName("/Type", "/EmbeddedFile");
			var param = new Sharp.PdfDictionary(d);
			param.Elements.SetInteger("/Size", fileStore.Length);
			file.Elements["/Params"] = param;
			file.CreateStream(fileStore);
			d.Internals.AddObject(file);
			var ef = new Sharp.PdfDictionary(d);
			ef.Elements.SetReference("/F", file);
			var spec = new Sharp.PdfDictionary(d);
			spec.Elements.SetName("/Type", "/Filespec");
			spec.Elements["/F"] = new Sharp.PdfString(fileDisplay, Sharp.PdfStringEncoding.Unicode);
			spec.Elements["/UF"] = new Sharp.PdfString(fileDisplay, Sharp.PdfStringEncoding.Unicode);
			if (description != null) spec.Elements["/Desc"] = new Sharp.PdfString(description, Sharp.PdfStringEncoding.Unicode);
			spec.Elements["/EF"] = ef;
			d.Internals.AddObject(spec);
			return new PdfFileSpec { Dict = spec };
		}
	}
}

namespace iText.Kernel.Pdf.Extgstate
{
	public class PdfExtGState
	{
		internal float FillOpacity = 1;
		public PdfExtGState SetFillOpacity(float fillingAlphaConstant) { FillOpacity = fillingAlphaConstant; return this; }
	}
}

namespace iText.Kernel.Pdf.Canvas
{
	using iText.Kernel.Colors;
	using iText.Kernel.Pdf.Extgstate;

	// Keeps the graphics state the app sets (fill colour, opacity, save/restore); iText.Layout.Canvas draws with it.
	public class PdfCanvas
	{
		internal readonly PdfPage Page;
		internal Color FillColor = ColorConstants.BLACK;
		internal float FillOpacity = 1;
		readonly Stack<(Color, float)> saved = new Stack<(Color, float)>();

		public PdfCanvas(PdfPage page) { Page = page; }
		public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document) { }

		public PdfCanvas SetFillColor(Color color) { FillColor = color; return this; }
		public PdfCanvas SetExtGState(PdfExtGState extGState) { FillOpacity = extGState.FillOpacity; return this; }
		public PdfCanvas SaveState() { saved.Push((FillColor, FillOpacity)); return this; }
		public PdfCanvas RestoreState() { (FillColor, FillOpacity) = saved.Pop(); return this; }
	}
}

namespace iText.Kernel.Colors
{
	public class Color
	{
		internal readonly byte R, G, B;
		internal Color(byte r, byte g, byte b) { R = r; G = g; B = b; }
	}

	public static class ColorConstants
	{
		public static readonly Color BLACK = new Color(0, 0, 0);
		public static readonly Color RED = new Color(255, 0, 0);
	}
}

namespace iText.Kernel.Geom
{
	public class PageSize
	{
		public static readonly PageSize A4 = new PageSize();
		PageSize() { }
	}
}

namespace iText.IO.Font.Constants
{
	public static class StandardFonts
	{
		public const string HELVETICA = "Helvetica";
	}
}

namespace iText.IO.Font
{
	public class FontProgram
	{
		internal string Name;
	}

	public static class FontProgramFactory
	{
		/// <summary>
		/// No font data is read in this stub, so an unknown name does not throw as it does in
		/// iText.
		/// </summary>
		public static FontProgram CreateFont(string fontProgram) => new FontProgram { Name = fontProgram };
	}
}

namespace iText.Kernel.Font
{
	public class PdfFont
	{
		internal string Name;
	}

	public static class PdfFontFactory
	{
		public static PdfFont CreateFont(iText.IO.Font.FontProgram fontProgram) => new PdfFont { Name = fontProgram.Name };
	}
}
