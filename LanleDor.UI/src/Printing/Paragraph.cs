using System.Drawing;

namespace LanleDor.UI.Printing
{
    /// <summary>
    /// Text with the font and layout to draw it in. Font and Format are never null, so a caller
    /// may set Format.Alignment straight away.
    /// </summary>
    public class Paragraph
    {
        public Paragraph()
        {
            this.Font = new Font("Arial", 10);
            this.Format = new StringFormat();
        }

        public string Text { get; set; }

        public Font Font { get; set; }

        public StringFormat Format { get; set; }
    }
}
