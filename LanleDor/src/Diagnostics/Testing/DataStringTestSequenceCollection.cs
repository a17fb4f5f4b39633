using System.Collections.ObjectModel;
using System.Linq;

namespace LanleDor.Diagnostics.Testing
{
    public class DataStringTestSequenceCollection : Collection<DataStringTestSequence>
    {
        /// <summary>
        /// The sequence with the name, or null.
        /// </summary>
        public DataStringTestSequence FindByName(string sequenceName)
        {
            return this.FirstOrDefault(s => s.SequenceName == sequenceName);
        }
    }
}
