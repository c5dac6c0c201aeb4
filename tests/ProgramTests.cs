/*
 * Tests for Program that call its non-public Main and its static conversion methods through
 * reflection and then read back the PDF or SVG they wrote. Each conversion test places its input
 * files in a temporary folder and fills Program's ArgsList directly, so Main's argument checks are
 * skipped. PdfPig both writes the input PDFs and reads the results, and ImageSharp makes the input
 * images. Main is tested separately through Run, which captures console output next to the
 * returned code.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace PdfOperate.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own empty temporary
        /// folder.
        /// </summary>
        private readonly string Folder = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public void MainChecksTheCallAndTheAccessCode()
        {
            string input = Path.Combine(Folder, "in.png");
            string output = Path.Combine(Folder, "out.pdf");
            // The one-byte file is not a valid image. This case only needs the input file to
            // exist.
            File.WriteAllBytes(input, new byte[1]);
            int code = Program.CalculatePrivateKey(input, output);

            // Pins the value for fixed paths, and the next line shows that changing only the
            // output extension changes the result.
            Assert.Equal(1189210457, Program.CalculatePrivateKey("/tmp/in.png", "/tmp/out.pdf"));
            Assert.NotEqual(Program.CalculatePrivateKey("a.png", "b.pdf"), Program.CalculatePrivateKey("a.png", "b.svg"));
            Assert.Equal(("2", 2), Run(input, output));
            Assert.Equal(("2", 2), Run(input, output, "x"));
            Assert.Equal(("3", 3), Run(Path.Combine(Folder, "missing.png"), output, code.ToString()));
            // XOR with 1 flips the lowest bit, so this code always differs from the right one.
            Assert.Equal(("2", 2), Run(input, output, (code ^ 1).ToString()));
            // With the right code the test expects no console output and a return of 1.
            Assert.Equal(("", 1), Run(input, output, code.ToString()));
        }

        [Fact]
        public void ImageToPdfGivesOnePagePerImageInOrder()
        {
            string[] images = { Path.Combine(Folder, "a.png"), Path.Combine(Folder, "b.jpg") };
            for (int i = 0; i < images.Length; i++)
            {
                // The images are 40 and 80 pixels wide. The expected page widths of 30 and 60
                // points are 72/96 of those pixel counts.
                using (Image<Rgba32> image = new Image<Rgba32>(40 * (i + 1), 20))
                {
                    image.Save(images[i]);
                }
            }
            string output = Path.Combine(Folder, "out.pdf");
            // Both image paths come first, then the output path, then "0" in the last slot.
            SetArgs(images[0], images[1], output, "0");

            Assert.True(Program.ImageToPdf());
            using (PdfDocument pdf = PdfDocument.Open(output))
            {
                Assert.Equal(new[] { 30.0, 60.0 }, pdf.GetPages().Select(page => page.Width));
            }
        }

        [Fact]
        public void MergePdfKeepsEveryPageInOrder()
        {
            string output = Path.Combine(Folder, "out.pdf");
            SetArgs(MakePdf("a.pdf", "A1", "A2"), MakePdf("b.pdf", "B1"), output, "0");

            Assert.True(Program.MergePdf());
            using (PdfDocument pdf = PdfDocument.Open(output))
            {
                Assert.Equal(new[] { "A1", "A2", "B1" }, pdf.GetPages().Select(page => page.Text));
            }
        }

        [Fact]
        public void ConverterToSvgPlacesTheWordsOnThePageSize()
        {
            string output = Path.Combine(Folder, "out.svg");
            // In the XML, "<" and "&" are escaped and read back as plain text, and PdfPig splits
            // the line at its spaces into three words.
            SetArgs(MakePdf("a.pdf", "a<b & c"), output, "0");

            Assert.True(Program.ConverterToSvg());
            XElement svg = XElement.Load(output);
            // 595 by 842 points is the A4 size that MakePdf uses, and with a single page it
            // becomes the SVG's size.
            Assert.Equal(("595", "842"), ((string)svg.Attribute("width"), (string)svg.Attribute("height")));
            Assert.Equal(new[] { "a<b", "&", "c" }, svg.Elements().Select(text => text.Value));
        }

        private static (string, int) Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                // Main is non-public and static. Invoke returns its int boxed, and Trim removes
                // the trailing newline from the output.
                object code = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
                return (writer.ToString().Trim(), (int)code);
            }
            finally
            {
                // The console is restored even if Main throws, so later tests still write to the
                // real output.
                Console.SetOut(console);
            }
        }

        private static void SetArgs(params string[] args)
        {
            // Replaces Program's private static argument list, the list the conversion methods
            // read their paths from.
            typeof(Program).GetField("ArgsList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, args.ToList());
        }

        private string MakePdf(string name, params string[] texts)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (string text in texts)
            {
                // Each text gets its own A4 page in 12-point Helvetica, so the page order matches
                // the argument order.
                builder.AddPage(PageSize.A4).AddText(text, 12, new PdfPoint(50, 700), font);
            }
            string path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, builder.Build());
            return path;
        }
    }
}
