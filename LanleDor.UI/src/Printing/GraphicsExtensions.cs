using System.Drawing;

namespace LanleDor.UI.Printing
{
    public static class GraphicsExtensions
    {
        /// <summary>
        /// Draws the paragraph's text in black inside the bounds, laid out by its Format.
        /// </summary>
        public static void DrawParagraph(this Graphics graphics, Paragraph paragraph, RectangleF bounds)
        {
            graphics.DrawString(paragraph.Text, paragraph.Font, Brushes.Black, bounds, paragraph.Format);
        }
    }
}
