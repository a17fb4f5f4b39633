using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LanleDor.Diagnostics.Testing
{
    /// <summary>
    /// A named run of data strings played as if a sensor had sent them, to test what follows a
    /// sensor's self-test. A sequence file (*.seq) holds the name on its first line, the
    /// description on its second and one data string on each further non-empty line.
    /// </summary>
    public class DataStringTestSequence
    {
        private DataStringTestSequence(string sequenceName, string description, string[] dataStrings)
        {
            this.SequenceName = sequenceName;
            this.Description = description;
            this.DataStrings = dataStrings;
        }

        public string SequenceName { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// The data strings in the order they are played.
        /// </summary>
        public string[] DataStrings { get; private set; }

        /// <summary>
        /// The number of data strings in the sequence.
        /// </summary>
        public int BaseCount
        {
            get { return this.DataStrings.Length; }
        }

        /// <summary>
        /// Reads every sequence file in a folder.
        /// </summary>
        public static DataStringTestSequenceCollection GetAvailableTestSequences(string folder)
        {
            var sequences = new DataStringTestSequenceCollection();
            foreach (string file in Directory.GetFiles(folder, "*.seq").OrderBy(f => f))
            {
                string[] lines = File.ReadAllLines(file);
                sequences.Add(new DataStringTestSequence(lines[0], lines[1],
                    lines.Skip(2).Where(l => l.Trim().Length > 0).Select(l => l.Trim()).ToArray()));
            }

            return sequences;
        }
    }
}
