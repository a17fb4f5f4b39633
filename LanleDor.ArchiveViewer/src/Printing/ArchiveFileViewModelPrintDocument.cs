/*
 * Prints an archive file view model as a paginated report: a summary cover page, then pages of
 * fixed-height entry rows, each drawn by ArchiveEntryGlyph. The class owns a WinForms
 * PrintDocument and PrintPreviewDialog, and its constructor hooks their BeginPrint and PrintPage
 * events. Each print run calls BeginPrint once to reset the paging state, then calls PrintPage
 * again and again until HasMorePages is left false. The paging state (cover flag, next entry
 * index, page number) is kept in fields, so each PrintPage call resumes where the previous page
 * stopped. ArchiveEntryGlyph turns one entry into a seven-column cell whose background colour
 * comes from StatusToBackgroundConverter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Data;
using System.Windows.Forms;
using LanleDor.ArchiveViewer.Data;
using LanleDor.ArchiveViewer.UI;
using LanleDor.ArchiveViewer.UI.ViewModels;
using LanleDor.Diagnostics;
using LanleDor.UI;
using LanleDor.UI.Printing;

namespace LanleDor.ArchiveViewer.Printing
{
    [SuppressMessage("ReSharper", "LocalizableElement")]
    public class ArchiveFileViewModelPrintDocument : IPrintDocument
    {
        /// <summary>
        /// The preview dialog is bound to the same PrintDocument, so previewing and printing run
        /// through the same handlers and share the same paging fields.
        /// </summary>
        public ArchiveFileViewModelPrintDocument(ArchiveFileViewModel viewModel)
        {
            this.viewModel = viewModel;
            printPreviewDialog.Document = printDocument;
            printDocument.BeginPrint += printDocument_BeginPrint;
            printDocument.PrintPage += printDocument_PrintPage;
        }

        /// <summary>
        /// Any exception from BeginPrint is passed to ErrorReporting instead of escaping the print
        /// event.
        /// </summary>
        private void printDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            try
            {
                BeginPrint(e);
            }
            catch (Exception exception)
            {
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        /// <summary>
        /// Same wrapping for PrintPage; a page that throws skips the HasMorePages assignment at the
        /// end of PrintPage.
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                PrintPage(e);
            }
            catch (Exception exception)
            {
                ErrorReporting.GetResponse(exception, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
            }
        }

        public void Print()
        {
            printDocument.Print();
        }

        /// <summary>
        /// The preview renders the whole document once; an OK result then starts a second, real
        /// print run, which starts from the cover again because BeginPrint resets the paging
        /// fields.
        /// </summary>
        public void PrintPreview()
        {
            var result = printPreviewDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                Print();
            }
        }

        /// <summary>
        /// Runs at the start of every print or preview run; without this reset a second run would
        /// resume past the last entry and skip the cover page.
        /// </summary>
        private void BeginPrint(PrintEventArgs e)
        {
            isCoverPagePrinted = false;
            curEntryIndex = 0;
            pageNumber = 1;
        }

        /// <summary>
        /// Called once per physical page. The first call draws only the cover, and every later call
        /// fills the page with entry rows plus a page-number footer. Entry pages are numbered from
        /// 1, so the cover is not counted.
        /// </summary>
        private void PrintPage(PrintPageEventArgs e)
        {
            // Holds the view model's monitor for the whole page, so other code that locks the same
            // object cannot run while entries are read by index.
            lock (viewModel)
            {
                // Stays false unless the cover was just printed or a row did not fit, so the page
                // that draws the last entry ends the job.
                var hasMorePages = false;

                if (!isCoverPagePrinted)
                {
                    PrintCoverPage(e);
                    isCoverPagePrinted = true;
                    hasMorePages = true;
                }
                else
                {
                    var xPos = e.MarginBounds.Left;
                    var yPos = e.MarginBounds.Top;

                    var pageNumberParagraph = new Paragraph();

                    // Entries are read through the CollectionView, so rows come in the view's
                    // current order and only the items the view exposes are printed.
                    var collection = viewModel.ArchiveEntries as CollectionView;

                    var width = e.MarginBounds.Right - e.MarginBounds.Left;
                    // Each row takes 60 units of height, in hundredths of an inch for print
                    // bounds; the glyph gets the lower 55, leaving a 5-unit gap above each row.
                    var height = 60;
                    while (curEntryIndex < collection.Count)
                    {
                        // Stops when the next row would reach the bottom margin. Example: a margin
                        // top of 100 and a height of 900 give a bottom of 1000; rows start at 100,
                        // 160, …, 880, then at 940 the test 940 + 60 >= 1000 breaks, so 14 rows
                        // fit on a page.
                        if (yPos + height >= e.MarginBounds.Height + e.MarginBounds.Top)
                        {
                            hasMorePages = true;
                            break;
                        }

                        var entry = collection.GetItemAt(curEntryIndex) as ArchiveEntry;
                        if (entry != null)
                        {
                            var bounds = new Rectangle(xPos, yPos + 5, width, height - 5);
                            var glyph = new ArchiveEntryGlyph(entry);
                            glyph.Draw(e.Graphics, bounds);
                            // The index advances only after a row is drawn, so the row that did
                            // not fit becomes the first row of the next page.
                            curEntryIndex++;
                            yPos += height;
                        }
                    }

                    // The footer is centred both ways in the strip between the bottom margin and
                    // the bottom edge of the page.
                    pageNumberParagraph.Text = "Page " + pageNumber;
                    pageNumberParagraph.Format.Alignment = StringAlignment.Center;
                    pageNumberParagraph.Format.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawParagraph(
                        pageNumberParagraph,
                        new RectangleF(
                            e.MarginBounds.X,
                            e.MarginBounds.Height + e.MarginBounds.Y,
                            e.MarginBounds.Width,
                            e.PageBounds.Height - (e.MarginBounds.Height + e.MarginBounds.Y)));

                    pageNumber++;
                }

                e.HasMorePages = hasMorePages;
            }
        }

        /// <summary>
        /// Draws the summary page: a border around the margin rectangle, a centred title, and three
        /// lines giving the archive file name and the start and end dates, each shown as "-" when
        /// missing.
        /// </summary>
        private void PrintCoverPage(PrintPageEventArgs e)
        {
            var headerParagraph = new Paragraph();
            var bodyParagraph = new Paragraph();
            var build = new StringBuilder();
            var bounds = new RectangleF();
            // The text area is inset from the margin box by 40% of the top margin on the top and
            // bottom, and by 20% of the left margin on each side. Example: margins of 100 give
            // insets of 40 and 20, so a 650 by 900 margin box yields a 610 by 820 text area
            // starting at (120, 140).
            var vPad = e.MarginBounds.Y*0.4f;
            var hPad = e.MarginBounds.X*0.2f;
            bounds.X = e.MarginBounds.X + hPad;
            bounds.Y = e.MarginBounds.Y + vPad;
            bounds.Width = e.MarginBounds.Width - hPad*2;
            bounds.Height = e.MarginBounds.Height - vPad*2;

            headerParagraph.Text = "Archive Summary";
            headerParagraph.Font = new Font("Arial", 20, FontStyle.Bold);
            headerParagraph.Format.Alignment = StringAlignment.Center;

            // Only the file name is shown, without its directory.
            build.AppendLine("Archive File: " + (string.IsNullOrEmpty(viewModel.ArchiveFile.FilePath) ? "-" : Path.GetFileName(viewModel.ArchiveFile.FilePath)));
            build.AppendLine("Start Date: " + (viewModel.ArchiveFile.StartDate.HasValue ? viewModel.ArchiveFile.StartDate.Value.ToString("MM/dd/yyyy HH:mm:ss") : "-"));
            build.AppendLine("End Date: " + (viewModel.ArchiveFile.EndDate.HasValue ? viewModel.ArchiveFile.EndDate.Value.ToString("MM/dd/yyyy HH:mm:ss") : "-"));
            bodyParagraph.Text = build.ToString();
            bodyParagraph.Font = new Font("Arial", 12, FontStyle.Bold);
            bodyParagraph.Format.Alignment = StringAlignment.Near;
            bodyParagraph.Format.LineAlignment = StringAlignment.Center;

            using (var pen = new Pen(Color.Black))
                e.Graphics.DrawRectangle(pen, e.MarginBounds);

            // Header and body are drawn into the same rectangle; the body is centred vertically
            // while the header keeps its own vertical alignment, so alignment alone keeps them
            // apart.
            e.Graphics.DrawParagraph(headerParagraph, bounds);
            e.Graphics.DrawParagraph(bodyParagraph, bounds);
            // Both fonts are created for this page only and are disposed once it is drawn.
            headerParagraph.Font.Dispose();
            bodyParagraph.Font.Dispose();
        }

        private readonly ArchiveFileViewModel viewModel;
        private readonly StatusToBackgroundConverter backgroundConverter = new StatusToBackgroundConverter();
        private readonly PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
        private readonly PrintDocument printDocument = new PrintDocument();
        /// <summary>
        /// Paging state carried from one PrintPage call to the next within a run; BeginPrint resets
        /// it.
        /// </summary>
        private bool isCoverPagePrinted;
        private int curEntryIndex;
        private int pageNumber;
    }

    /// <summary>
    /// Draws one archive entry as a bordered cell of seven columns, with the headers in the top
    /// half and the entry's values in the bottom half, over a background chosen from the entry's
    /// status.
    /// </summary>
    [SuppressMessage("ReSharper", "LocalizableElement")]
    public sealed class ArchiveEntryGlyph : IGlyph
    {
        private readonly ArchiveEntry entry;

        public ArchiveEntryGlyph(ArchiveEntry entry)
        {
            this.entry = entry;
            Values = GetValues(entry);
        }

        /// <summary>
        /// Builds the values in the same column order as Headers: time ("-" when null), status,
        /// then AD, DI with one decimal place, FCC, LHL and Energy, with the numeric columns
        /// right-aligned.
        /// </summary>
        private static Paragraph[] GetValues(ArchiveEntry entry)
        {
            return new[]
            {
                new Paragraph {Text = entry.Time == null ? "-" : entry.Time.ToString(), Format = new StringFormat {LineAlignment = StringAlignment.Center}},
                new Paragraph {Text = entry.Status, Format = new StringFormat {LineAlignment = StringAlignment.Center}},
                new Paragraph {Text = entry.AD.ToString(), Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}},
                new Paragraph {Text = entry.DI.ToString("0.0"), Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}},
                new Paragraph {Text = entry.FCC.ToString(), Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}},
                new Paragraph {Text = entry.LHL.ToString(), Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}},
                new Paragraph {Text = entry.Energy.ToString(), Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}}
            };
        }

        public void Draw(Graphics graphics, Rectangle bounds)
        {
            // The WPF brush returned by the converter is cast to SolidColorBrush, and its ARGB
            // channels are copied into a GDI+ brush that the printer Graphics can use.
            var backgroundBrush = (System.Windows.Media.SolidColorBrush) BackgroundConverter.Convert(entry.Status, typeof(System.Windows.Media.SolidColorBrush), null, null);
            using (var brush = new SolidBrush(Color.FromArgb(backgroundBrush.Color.A, backgroundBrush.Color.R, backgroundBrush.Color.G, backgroundBrush.Color.B)))
                graphics.FillRectangle(brush, bounds);
            using (var pen = new Pen(Color.Black, 1))
                graphics.DrawRectangle(pen, bounds);

            // Headers.Length drives the loop, so Values needs an entry at every header index.
            for (var i = 0; i < Headers.Length; i++)
            {
                var header = Headers[i];
                var value = Values[i];
                // Column width and row height use integer division. Example: bounds of 700 by 55
                // give columns 100 wide and halves 27 high, and the leftover unit at the bottom
                // stays unused.
                var width = bounds.Width/7;
                var height = bounds.Height/2;

                var headerBounds = new RectangleF(bounds.X + width*i, bounds.Y, width, height);
                var valueBounds = new RectangleF(bounds.X + width*i, bounds.Y + height, width, height);

                graphics.DrawParagraph(header, headerBounds);
                graphics.DrawParagraph(value, valueBounds);
            }
        }

        public Paragraph[] Values { get; private set; }

        /// <summary>
        /// One font instance is shared by every header paragraph and every glyph for the life of
        /// the process.
        /// </summary>
        private static readonly Font HeaderFont = new Font("Arial", 10, FontStyle.Bold);
        private static readonly StatusToBackgroundConverter BackgroundConverter = new StatusToBackgroundConverter();
        public static readonly Paragraph[] Headers = new[]
        {
            new Paragraph {Text = "Time", Font = HeaderFont, Format = new StringFormat {LineAlignment = StringAlignment.Center}},
            new Paragraph {Text = "Status", Font = HeaderFont, Format = new StringFormat {LineAlignment = StringAlignment.Center}},
            new Paragraph {Text = "AD", Font = HeaderFont, Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}},
            new Paragraph {Text = "DI", Font = HeaderFont, Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}},
            new Paragraph {Text = "FCC", Font = HeaderFont, Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}},
            new Paragraph {Text = "LHL", Font = HeaderFont, Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}},
            new Paragraph {Text = "Energy", Font = HeaderFont, Format = new StringFormat {LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Far}}
        };
    }
}
