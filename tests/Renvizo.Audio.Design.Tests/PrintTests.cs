/*
 * Printing tests that run the viewer's print documents. One test prints through the Print command
 * to a PDF printer, finds the new file in the user's PDF folder and reads its text with pdftotext.
 * Other tests render preview pages to bitmaps and measure them pixel by pixel. Commands that open
 * modal dialogs are run through AnswerDialogs, which answers each new visible form from
 * Application.Idle while the modal loop waits. Drawing gives every test a host with a red 2000 by
 * 1000 rectangle and the text "Printed".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Renvizo.Drawing;
using Xunit;

namespace Renvizo.Audio.Design.Tests
{
    /// <summary>Printing through the AudioViewer to the cups-pdf stand-in printer (scripts/setup.sh).</summary>
    public class PrintTests
    {
        private static string PdfFolder
        {
            // The test expects the printer to write its output into a folder named PDF under the
            // user profile.
            get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "PDF"); }
        }

        [Fact]
        public void PrintCommandWritesTheDrawingToAPdf()
        {
            using (Host host = Drawing())
            {
                Directory.CreateDirectory(PdfFolder);
                // Files that exist beforehand are excluded, so only the file from this print can
                // match.
                string[] before = Directory.GetFiles(PdfFolder, "*.pdf");
                List<string> dialogs = AnswerDialogs(host, form => form.AcceptButton.PerformClick(), () => host.Viewer.ExecuteCommand("Print"));
                Assert.Equal(new[] { "Print" }, dialogs);
                Assert.NotNull(host.View.PageSettings);
                string pdf = null;
                // The printer writes the file later, so the test polls up to 300 times at 200 ms,
                // about 60 seconds, for a new non-empty PDF.
                for (int i = 0; i < 300 && pdf == null; i++)
                {
                    Thread.Sleep(200);
                    pdf = Directory.GetFiles(PdfFolder, "*.pdf").Except(before).FirstOrDefault(file => new FileInfo(file).Length > 0);
                }
                Assert.NotNull(pdf);
                // The "-" argument makes pdftotext write the text to standard output.
                Process pdfToText = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
                Assert.Contains("Printed", pdfToText.StandardOutput.ReadToEnd());
            }
        }

        [Fact]
        public void PageHoldsTheDrawingFittedToTheMarginsAndMonochromeReachesIt()
        {
            using (Host host = Drawing())
            {
                // A line far out at (-3000, 3000) on a hidden layer; the fit assertions below only
                // hold if it does not enlarge the printed area.
                host.View.DrawObjects.Add(new Line() { EndPoint = new PointF(-3000, 3000), Layer = host.View.Layers.Add(new Layer("Side View") { Displayed = false }) });
                Bitmap page = PreviewPage(host.Viewer.GetPrintDocument(false));
                // Ink is any pixel with a channel below 200.
                Rectangle ink = Ink(page, color => color.R < 200 || color.G < 200 || color.B < 200);
                // A4 with one-inch margins; the 2:1 drawing fills the margins' width.
                Assert.InRange(ink.Left, page.Width * 100 / 827 - 3, page.Width * 100 / 827 + 3);
                // A4 is 827 hundredths of an inch wide, so one-inch margins put the right edge at
                // 727/827 of the page width, within 3 pixels.
                Assert.InRange(ink.Right, page.Width * 727 / 827 - 3, page.Width * 727 / 827 + 3);
                // When top plus bottom is about the page height, the drawing is centred
                // vertically.
                Assert.InRange(ink.Top + ink.Bottom, page.Height - 6, page.Height + 6);
                // The red pen shows as pixels with R above 150 and G below 100.
                Assert.False(Ink(page, color => color.R > 150 && color.G < 100).IsEmpty);

                host.Viewer.MonochromePrinting = true;
                page = PreviewPage(host.Viewer.GetPrintDocument(false));
                // In monochrome the same test finds no red pixels.
                Assert.True(Ink(page, color => color.R > 150 && color.G < 100).IsEmpty);
            }
        }

        [Fact]
        public void HandlerDocumentIsUsedAndMonochromeFollowsThePrintDocument()
        {
            using (Host host = Drawing())
            {
                AudioPrintDocument own = new AudioPrintDocument(host.Viewer);
                List<bool> previews = new List<bool>();
                // The handler supplies its own document only for the preview; returning null for
                // printing makes the viewer use its own document. The list records the
                // isPrintPreview flag of each call.
                host.Viewer.GetPrintDocumentHandler = (viewer, isPrintPreview) =>
                {
                    previews.Add(isPrintPreview);
                    return isPrintPreview ? own : null;
                };
                // 79 hundredths of an inch is about 20 mm.
                host.View.PageSettings = new PageSettings() { Landscape = true, Margins = new Margins(79, 79, 79, 79) };
                PrintDocument shown = null;
                AnswerDialogs(host, form =>
                {
                    shown = ((PrintPreviewDialog)form).Document;
                    form.Close();
                }, () => host.Viewer.ExecuteCommand("PrintPreview"));
                Assert.Same(own, shown);
                // The view's page settings are copied into the handler's document.
                Assert.True(shown.DefaultPageSettings.Landscape);
                Assert.Equal(new Margins(79, 79, 79, 79), shown.DefaultPageSettings.Margins);

                host.Viewer.MonochromePrinting = true;
                AudioPrintDocument fallback = host.Viewer.GetPrintDocument(false);
                Assert.NotSame(own, fallback);
                Assert.True(fallback.Monochrome);
                // The handler was called once for the preview and once for
                // GetPrintDocument(false).
                Assert.Equal(new[] { true, false }, previews);

                // Once printing has made the viewer's document, the setting follows into it.
                AnswerDialogs(host, form => form.CancelButton.PerformClick(), () => host.Viewer.ExecuteCommand("Print"));
                // Reads the viewer's private document that the Print command created.
                AudioPrintDocument printing = (AudioPrintDocument)typeof(AudioViewer).GetField("printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Viewer);
                host.Viewer.MonochromePrinting = false;
                Assert.False(printing.Monochrome);
            }
        }

        [Fact]
        public void PageSetupOpensOnTheViewsPageSettingsAndWarnsOfAMissingCustomSize()
        {
            using (Host host = Drawing())
            {
                host.View.PageSettings = new PageSettings() { PaperSize = new PaperSize("Odd", 1234, 567) };
                List<string> dialogs = AnswerDialogs(host, form => form.CancelButton.PerformClick(), () => host.Viewer.ExecuteCommand("PageSetup"));
                Assert.Equal(new[] { "Page Setup" }, dialogs);
                // Cancelling the dialog leaves the view unchanged.
                Assert.False(host.View.Dirty);

                host.View.PageSettings = new PageSettings() { Landscape = true };
                PageSettings opened = null;
                dialogs = AnswerDialogs(host, form =>
                {
                    // A message box may come up before the page setup dialog; it is accepted, and
                    // the dialog is answered when it appears.
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        form.AcceptButton.PerformClick();
                        return;
                    }
                    PageSetupDialog dialog = (PageSetupDialog)typeof(AudioViewer).GetField("pageSetupDialog1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Viewer);
                    opened = dialog.PageSettings;
                    // Mono's dialog shows millimetres: the left margin typed as 20 mm, the others left.
                    ((Control)typeof(PageSetupDialog).GetField("textbox_left", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = "20";
                    form.AcceptButton.PerformClick();
                }, () => host.Viewer.ExecuteCommand("PageSetup"));
                Assert.True(opened.Landscape);
                Assert.True(host.View.Dirty);
                Margins margins = ((PrintDocument)typeof(AudioViewer).GetField("printDocument", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Viewer)).DefaultPageSettings.Margins;
                // 20 mm is about 78.7 hundredths of an inch, so the left margin is 78 or 79; the
                // top margin, left as it was, stays near one inch.
                Assert.InRange(margins.Left, 78, 79);
                Assert.InRange(margins.Top, 96, 100);
            }
        }

        private static Host Drawing()
        {
            Host host = new Host();
            host.View.DrawObjects.Add(new RectangleDrawObject() { Rectangle = new RectangleF(0, 0, 2000, 1000), PenColor = Color.Red, PenWidth = 20, Layer = host.Layer });
            host.View.DrawObjects.Add(new TextDrawObject() { Text = "Printed", Position = new PointF(100, 100), Height = 200, Layer = host.Layer });
            return host;
        }

        /// <summary>Runs an action, answering each dialog it opens, and gives the dialogs' titles.</summary>
        private static List<string> AnswerDialogs(Host host, Action<Form> answer, Action action)
        {
            List<Form> seen = new List<Form>();
            EventHandler idle = delegate
            {
                // The forms are copied to a list first, because answering one may close it and
                // change OpenForms.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Skips the host form, forms already answered and forms not yet visible, so
                    // each dialog is answered only once.
                    if (form != host.Form && !seen.Contains(form) && form.Visible)
                    {
                        seen.Add(form);
                        answer(form);
                    }
                }
            };
            Application.Idle += idle;
            try
            {
                action();
            }
            finally
            {
                // The handler is removed even when the action throws, so later tests are not
                // answered by it.
                Application.Idle -= idle;
            }
            // The titles come in the order the dialogs were first seen.
            return seen.ConvertAll(form => form.Text);
        }

        private static Bitmap PreviewPage(PrintDocument document)
        {
            // The preview controller renders the pages to images instead of sending them to a
            // printer.
            PreviewPrintController controller = new PreviewPrintController();
            document.PrintController = controller;
            document.Print();
            // A new Bitmap copy of the first page.
            return new Bitmap(controller.GetPreviewPageInfo()[0].Image);
        }

        /// <summary>The bounds of the pixels that match.</summary>
        private static Rectangle Ink(Bitmap page, Func<Color, bool> match)
        {
            // right and bottom stay -1 until a pixel matches, which is how an empty result is
            // detected.
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int y = 0; y < page.Height; y++)
            {
                for (int x = 0; x < page.Width; x++)
                {
                    Color color = page.GetPixel(x, y);
                    // Fully transparent pixels are not counted.
                    if (color.A > 0 && match(color))
                    {
                        left = Math.Min(left, x);
                        top = Math.Min(top, y);
                        // right and bottom are exclusive, one past the last matching pixel.
                        right = Math.Max(right, x + 1);
                        bottom = Math.Max(bottom, y + 1);
                    }
                }
            }
            return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right, bottom);
        }
    }
}
