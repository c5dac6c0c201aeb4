// Stand-in for Aspose.PDF, which is not served here, with the members PdfOperate calls: PdfSharpCore
// writes PDFs; SVG is a plain stand-in for a renderer, the words read with PdfPig at their places.
using System;
using System.IO;
using System.Xml.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;

namespace Aspose.Pdf
{
    /// <summary>
    /// Every call throws here, unlike Aspose.PDF, where SetLicense applies the licence read from
    /// the stream.
    /// </summary>
    public enum SaveFormat
    {
        Pdf,
        Svg
    }

    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No licence is accepted by this stand-in.");
        }
    }

    public class Image
    {
        public string File { get; set; }
    }

    public class Paragraphs
    {
        private readonly PdfPage Page;

        internal Paragraphs(PdfPage page)
        {
            Page = page;
        }

        public void Add(Image image)
        {
            using (XImage picture = XImage.FromFile(image.File))
            {
                Page.Width = picture.PointWidth;
                Page.Height = picture.PointHeight;
                using (XGraphics graphics = XGraphics.FromPdfPage(Page))
                {
                    graphics.DrawImage(picture, 0, 0, picture.PointWidth, picture.PointHeight);
                }
            }
        }
    }

    public class Page
    {
        public Paragraphs Paragraphs { get; }

        internal Page(PdfPage page)
        {
            Paragraphs = new Paragraphs(page);
        }
    }

    public class PageCollection
    {
        private readonly PdfDocument Pdf;

        internal PageCollection(PdfDocument pdf)
        {
            Pdf = pdf;
        }

        public Page Add()
        {
            return new Page(Pdf.AddPage());
        }

        public void Add(PageCollection pages)
        {
            foreach (PdfPage page in pages.Pdf.Pages)
            {
                Pdf.AddPage(page);
            }
        }
    }

    public class Document
    {
        private readonly string FileName;
        private PdfDocument Pdf;

        public Document()
        {
            Pdf = new PdfDocument();
        }

        public Document(string fileName)
        {
            FileName = fileName;
        }

        public PageCollection Pages => new PageCollection(Pdf ??= PdfReader.Open(FileName, PdfDocumentOpenMode.Import));

        public void Save(string outputFileName)
        {
            Save(outputFileName, SaveFormat.Pdf);
        }

        /// <summary>
        /// For SVG this stub ignores the document held in memory, reopens FileName and writes only
        /// each word as a text element, with the pages stacked top to bottom, whereas Aspose.PDF
        /// renders the full page content.
        /// </summary>
        public void Save(string outputFileName, SaveFormat format)
        {
            if (format == SaveFormat.Pdf)
            {
                Pdf.Save(outputFileName);
                return;
            }
            XNamespace svg = "http://www.w3.org/2000/svg";
            XElement root = new XElement(svg + "svg");
            double width = 0, height = 0;
            using (UglyToad.PdfPig.PdfDocument source = UglyToad.PdfPig.PdfDocument.Open(FileName))
            {
                foreach (UglyToad.PdfPig.Content.Page page in source.GetPages())
                {
                    foreach (UglyToad.PdfPig.Content.Word word in page.GetWords())
                    {
                        root.Add(new XElement(svg + "text", new XAttribute("x", word.BoundingBox.Left),
                            new XAttribute("y", height + page.Height - word.BoundingBox.Bottom),
                            new XAttribute("font-size", word.Letters[0].PointSize), word.Text));
                    }
                    width = Math.Max(width, page.Width);
                    height += page.Height;
                }
            }
            root.Add(new XAttribute("width", width), new XAttribute("height", height));
            root.Save(outputFileName);
        }
    }
}
