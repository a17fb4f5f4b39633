/*
 * Drains queued sensor readouts into per-sensor XML files, then reports the current file paths to
 * the marker. A run writes only while IsXmlOutputEnabled is true, but it always marks, sleeps one
 * second and pauses the worker.
 */
namespace LanleDor.BeltaBex.Service.IO
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using LanleDor.Core.Data;
    using LanleDor.BeltaBex.Core.IO;

    public sealed class XmlOutputWorker : Worker<SensorReadout>
    {
        public XmlOutputWorker(OutdatedXmlFileMarker marker)
        {
            this.Files = new Collection<XmlOutputFile>();
            this.Marker = marker ?? throw new ArgumentNullException("marker");
            this.IsXmlOutputEnabled = true;
        }

        protected override void OnRun()
        {
            if (this.IsXmlOutputEnabled)
                this.OutputReadouts();

            this.MarkOutdatedFiles();

            this.Pause();
        }

        public Collection<XmlOutputFile> Files { get; private set; }

        public OutdatedXmlFileMarker Marker { get; private set; }

        public bool IsXmlOutputEnabled { get; set; }

        private void OutputReadouts()
        {
            while (!this.DataStore.IsEmpty)
            {
                var readout = this.DataStore.Next();

                // A readout whose UniqueID has no file in Files is dropped, and two files sharing
                // an ID make SingleOrDefault throw.
                if (this.Files.SingleOrDefault(f => f.UniqueID == readout.UnitReadout.UniqueID) is XmlOutputFile outputFile)
                    outputFile.Write(readout);
            }
        }

        private void MarkOutdatedFiles()
        {
            IEnumerable<string> currentFilePaths = from file in this.Files
                                                   select file.FilePath;

            // The marker gets every configured path, including paths not written this run.
            this.Marker.Mark(currentFilePaths);

            Thread.Sleep(1000);
        }
    }
}
