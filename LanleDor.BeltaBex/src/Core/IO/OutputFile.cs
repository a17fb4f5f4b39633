using LanleDor.Core.Data;

namespace LanleDor.BeltaBex.Core.IO
{
    /// <summary>
    /// A file to which sensor readouts are written.
    /// </summary>
    public abstract class OutputFile
    {
        protected OutputFile(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        public abstract void Write(SensorReadout readout);
    }
}
