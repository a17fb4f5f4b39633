using System.Drawing;

namespace LanleDor.UI.Printing
{
    /// <summary>
    /// Something that draws itself inside the bounds it is given.
    /// </summary>
    public interface IGlyph
    {
        void Draw(Graphics graphics, Rectangle bounds);
    }
}
