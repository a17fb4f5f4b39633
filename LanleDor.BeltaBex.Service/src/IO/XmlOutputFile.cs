namespace LanleDor.BeltaBex.Service.IO
{
    using System;
    using System.IO;
    using System.Security;
    using System.Text;
    using LanleDor.Core.Data;
    using LanleDor.BeltaBex.Core.IO;

    /// <summary>
    /// Represents a file to which sensor readouts are to be written.
    /// </summary>
    public sealed class XmlOutputFile : OutputFile
    {
        #region Public Static Methods

        /// <summary>
        /// The unique ID becomes the file name, for example folder C:\out and ID AB1234 give
        /// C:\out\AB1234.xml.
        /// </summary>
        public static string CreateFilePath(string folderPath, string uniqueID)
        {
            return Path.ChangeExtension(Path.Combine(folderPath, uniqueID), "xml");
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Instantiates a new instance of <see cref="XmlOutputFile"/> class using the specified output file path.
        /// </summary>
        /// <param name="filePath">The file path to which sensor readouts are to be written.</param>
        public XmlOutputFile(string uniqueID, string filePath)
            : base(filePath)
        {
            this.UniqueID = uniqueID;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Overwrites the file with only the latest readout, encoded as UTF-16 to match the
        /// encoding passed to ToXml.
        /// </summary>
        public override void Write(SensorReadout readout)
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(this.FilePath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(this.FilePath));

                // FileMode.Create truncates any earlier content; FileShare.Read lets other
                // processes read the file while it is being written.
                using (FileStream xmlOutputFileStream = new FileStream(this.FilePath, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    byte[] readoutXmlBytes = Encoding.Unicode.GetBytes(readout.ToXml(Encoding.Unicode));
                    xmlOutputFileStream.Write(readoutXmlBytes, 0, readoutXmlBytes.Length);
                }
            }
            catch (SecurityException se)
            {
                // Access errors are rethrown with the file path added and the original exception
                // kept as the inner exception.
                throw new SecurityException(
                    string.Format("Cannot access file at {0}. Make sure you have the correct security privileges to access the file.",
                    this.FilePath),
                    se);
            }
            catch (UnauthorizedAccessException uae)
            {
                throw new UnauthorizedAccessException(
                    string.Format("Cannot access file at {0}. The file may not support read/write access.", this.FilePath),
                    uae);
            }
            catch (IOException ioe)
            {
                // A sharing or lock violation (Win32 error 32 or 33) is ignored and that readout is
                // skipped; every other IO error is rethrown.
                if ((ioe.HResult & 0xFFFF) is not (32 or 33))
                    throw;
            }
        }

        public string UniqueID { get; private set; }

        #endregion
    }
}
