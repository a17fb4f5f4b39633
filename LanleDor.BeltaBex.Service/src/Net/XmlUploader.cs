/*
 * Uploads qualifying sensor readouts as XML files, named after their unique IDs, to an FTP host
 * through one shared WebClient. A readout qualifies only when its unique ID is in the configured
 * list and its lightning alert is not Unknown, and a per-sensor tracker throttles uploads by
 * comparing server times with UploadInterval. With UseSmartUploading on, each upload's duration
 * feeds a moving average that replaces UploadInterval. A non-empty server reply raises an
 * XmlUploaderException.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.ObjectModel;
using System.Linq;

using LanleDor.Diagnostics;
using LanleDor.Core.Data;
using LanleDor.Math;

namespace LanleDor.BeltaBex.Service.Net
{
    /// <summary>Worker to upload XML files to FTP host.</summary>
    public sealed class XmlUploader : Worker<SensorReadout>
	{
		#region Constructor

        /// <summary>Constructs a new instance.</summary>
        /// <param name="host">A host in which to upload the XML files to.</param>
        /// <param name="port">The port of the host.</param>
        /// <param name="credentials">The credentials to use for connecting to the host.</param>
        /// <param name="uniqueIds">The uniqueID's to search for and upload to FTP.</param>
        public XmlUploader(String host, int port, NetworkCredential credentials, String[] uniqueIds) {
            this.host = host.StartsWith(Uri.UriSchemeFtp + "://") ? host.Remove(0, 6).TrimEnd('/') : host.TrimEnd('/');
            this.port = port;
            client.Credentials = credentials;
            // Matches the ASCII encoding that ToXml is given in UploadReadoutToFtp.
            client.Encoding = Encoding.ASCII;
            this.uniqueIds = uniqueIds;
		}

		#endregion

		#region Worker Overrides

        /// <summary>The functionality code for the worker.</summary>
        protected override void OnRun() {
			while (DataStore.IsEmpty == false) {
				SensorReadout readout = DataStore.Next();
                // Exact, case-sensitive match against the configured IDs.
                bool isListed = uniqueIds.Any(s => s.Equals(readout.UnitReadout.UniqueID));
                if(readout.WeatherReadout.LightningAlert != LightningAlert.Unknown && isListed) {
				    //Check The Single and Multi Upload Interval
                    SensorReadoutUploadTracker tracker = trackers.FindByUniqueID(readout.UnitReadout.UniqueID);
                    // A new tracker is seeded with this readout, so ShouldUpload sees a zero
                    // difference and uploads it only when UploadInterval is 0 or less.
                    if (tracker == null) {
                        tracker = new SensorReadoutUploadTracker();
                        tracker.LastReadout = readout;
                        trackers.Add(tracker);
                    }

				    // LastReadout moves only on upload, so the gap is measured from the last
				    // uploaded readout. With interval 10 and server times 0, 4, 8, 12, 20, 24,
				    // only 12 and 24 are uploaded; 0 just seeds the tracker.
				    if (tracker.ShouldUpload(readout, UploadInterval)) {
					    tracker.LastReadout = readout;
					    // An upload exception leaves OnRun, and the tracker has already been
					    // advanced.
					    UploadReadoutToFtp(readout);
				    }
                }
			}

			Pause();
		}

		#endregion

		#region Private Upload XML Methods

		private void UploadReadoutToFtp(SensorReadout readout) {
			lock (client) {
				Stopwatch stopwatch = new Stopwatch();

				Uri fullAddress = CreateFullAddress(readout.UnitReadout.UniqueID);
				String content  = readout.ToXml(Encoding.ASCII);
                
                stopwatch.Start();
				// Only the network call is timed, not building the XML.
				String reply = client.UploadString(fullAddress, content);
				stopwatch.Stop();

				if (UseSmartUploading) {
					// The average from uploadIntervalAverage, in seconds, becomes the next
					// throttle interval, so slow uploads space out later ones.
					UploadInterval = uploadIntervalAverage.Add(stopwatch.Elapsed.TotalSeconds);
				}

				// Checked after the interval update, so a failed reply still counts toward the
				// average.
				if (String.IsNullOrEmpty(reply) == false) {
					throw new XmlUploaderException("Error Uploading XML - Response From Server: " + reply);
				}
			}
		}

		private Uri CreateFullAddress(String uniqueId) {
            UriBuilder builder = new UriBuilder(Uri.UriSchemeFtp + "://" + host);
            // Overrides any port written in the host string.
            builder.Port = port;
			builder.Path = Path.Combine(builder.Path, uniqueId + ".xml");

			return builder.Uri;
		}

		#endregion

        #region SensorReadoutUploadTracker

        private sealed class SensorReadoutUploadTracker {
            public SensorReadout LastReadout { get; set; }

            public bool ShouldUpload(SensorReadout readout, double interval) {
                if (LastReadout == null) { return true; }

                // An older server time gives a negative difference, which never reaches a positive
                // interval.
                TimeSpan diff = readout.ServerTime.Subtract(LastReadout.ServerTime);
                return (diff.TotalSeconds >= interval);
            }
        }

        #endregion

        #region SensorReadoutUploadTrackerCollection

        private class SensorReadoutUploadTrackerCollection : Collection<SensorReadoutUploadTracker> {
            public SensorReadoutUploadTracker FindByUniqueID(String uniqueID) {
                lock (this) {
                    foreach (SensorReadoutUploadTracker tracker in this) {
                        // Trackers are found by their last readout's ID, which keeps one tracker
                        // per sensor.
                        if (tracker.LastReadout != null &&
                            tracker.LastReadout.UnitReadout.UniqueID == uniqueID) {
                                return tracker;
                        }
                    }
                    return null;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the upload interval - useful when UseSmartUploading is true.</summary>
        public Double UploadInterval { get; set; }

		/// <summary>Gets or sets whether to use smart uploading.</summary>
		public Boolean UseSmartUploading { get; set; }

		#endregion

		#region Private Fields

        private readonly MovingAverage uploadIntervalAverage = new CircularMovingAverage(2);

        private String[] uniqueIds;
        private String host;
        private int port;

        private readonly SensorReadoutUploadTrackerCollection trackers = new SensorReadoutUploadTrackerCollection();
        private readonly WebClient client = new WebClient();

		#endregion
	}

	#region Class XmlUploaderException

	/// <summary>Exception thrown upon error uploading XML.</summary>
	public sealed class XmlUploaderException : Exception
	{
		/// <summary>Constructs a new instance.</summary>
		public XmlUploaderException(String message) : base(message) { }

		/// <summary>Constructs a new instance.</summary>
		public XmlUploaderException(String message, Exception innerException) : base(message, innerException) { }
	}

	#endregion
}
