namespace LanleDor.IO
{
    /// <summary>
    /// Reads and writes whole text files.
    /// </summary>
    public interface IFileSystem
    {
        string Read(string path);

        void Write(string content, string path);
    }
}
