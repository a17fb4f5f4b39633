namespace LanleDor.UI
{
    /// <summary>
    /// A window that a view model can close without knowing its type.
    /// </summary>
    public interface IClosable
    {
        void Close();
    }
}
