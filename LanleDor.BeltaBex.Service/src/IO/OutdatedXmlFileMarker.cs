using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using LanleDor.Core.Data;
using LanleDor.IO;

namespace LanleDor.BeltaBex.Service.IO {
	/// <summary>Utility class used to mark XML files older than a given amount of seconds as old data.</summary>
	public class OutdatedXmlFileMarker {
		/// <summary>
		/// By default, files whose localtime is more than 25 seconds old are marked.
		/// </summary>
		private Int32 outdatedThresholdSeconds = SensorReadout.ExpirySeconds;

		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		public OutdatedXmlFileMarker(IFileSystem fileSystem) {
			FileSystem = fileSystem ?? throw new ArgumentNullException("fileSystem");
		}

		#endregion

		#region Public Methods

		/// <summary>Performs the marking operation in the given list of files.</summary>
		/// <param name="filePaths">A list of file paths to check for and perform the marking / updates.</param>
		public void Mark(IEnumerable<String> filePaths) {
			if (filePaths == null) { throw new ArgumentNullException("filePaths"); }

			lock (filePaths) {
				foreach (String filePath in filePaths) {
					// Files that are missing, locked by another process or not readable as a
					// readout's XML are skipped for this pass. Other exceptions end the whole call.
					try {
						String content = FileSystem.Read(filePath);

						XmlDocument document = new XmlDocument();
						document.LoadXml(content);

						// A missing localtime node or an unparsable value throws here, and the
						// file is skipped. DateTime.Parse uses the current culture.
						DateTime localTime = DateTime.Parse(document.SelectSingleNode("/loadmovie/thordata/localtime").InnerText);
						// For example, a localtime of 12:00:00 read at 12:00:30 is 30 s old; that
						// exceeds 25, so the file is marked.
						if ((SystemTime.Now - localTime).TotalSeconds > OutdatedThresholdSeconds) {
							using (StringWriter writer = new StringWriter()) {
								XmlNode node = document.SelectSingleNode("/loadmovie/thordata/isdataold");

								// Writes only when the flag is not already "True", so marked files
								// are not rewritten on every pass. Files without an isdataold node
								// are left alone.
								if (node != null && node.InnerText != Boolean.TrueString) {
									node.InnerText = Boolean.TrueString;
									document.Save(writer);
									FileSystem.Write(writer.ToString(), filePath);
								}
							}
						}
					}
					catch (FileNotFoundException) { }
					catch (DirectoryNotFoundException) { }
					catch (IOException io) when ((io.HResult & 0xFFFF) is 32 or 33) { }
					catch (XmlException) { }
					catch (NullReferenceException) { }
					catch (FormatException) { }
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>Gets the file system the marker is using to perform the update.</summary>
		public IFileSystem FileSystem { get; private set; }

		/// <summary>Gets or sets the outdated threshold seconds that defines old data on an XML file.</summary>
		public Int32 OutdatedThresholdSeconds {
			get { return outdatedThresholdSeconds; }
			set {
				// Negative values are clamped to 0, which marks any file whose localtime is in the
				// past.
				if (value < 0) { 
					outdatedThresholdSeconds = 0; 
				}
				else {
					outdatedThresholdSeconds = value;
				}
			}
		}

		#endregion
	}
}
