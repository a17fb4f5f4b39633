namespace LanleDor.UI.Printing
{
    /// <summary>
    /// A document that can be sent to the printer or shown in a print preview.
    /// </summary>
    public interface IPrintDocument
    {
        void Print();

        void PrintPreview();
    }
}
