using System.Collections.Generic;

namespace LanleDor.Core.Hardware
{
    /// <summary>
    /// This class represents a dictionary containing sensor names whose keys
    /// are a sensor's code.
    /// </summary>
    public sealed class UnitNameDictionary : Dictionary<char, string>
    {
        /// <summary>
        /// The default sensor code.
        /// </summary>
        public const char DefaultCode = '0';
        /// <summary>
        /// The default sensor name.
        /// </summary>
        public const string DefaultName = "Code Not Installed";

        /// <summary>
        /// Constructor.
        /// </summary>
        public UnitNameDictionary()
            : base(24)
        {
            // The keys are consecutive ASCII characters from '0' to 'G', 24 entries, which matches
            // the capacity given to the base dictionary.
            Add('0', DefaultName);        // Code Not Installed
            Add('1', "L25");              // L25
            Add('2', "L25 I");            // L25 I
            Add('3', "L25 B");            // L25 B
            Add('4', "L25RF Golf");       // L25RF Golf
            Add('5', "L25RF Airport");    // L25RF Airport
            Add('6', "L50");              // L50
            Add('7', "L75");              // L75
            Add('8', "L150");             // L150
            Add('9', "L150A");            // L150A
            Add(':', "L150W");            // L150W
            Add(';', "LanleDorian L25");
            Add('<', "LanleDor Industrial L25");
            Add('=', "LanleDorian Airport L25");
            Add('>', "LanleDor L125");
            Add('?', "LanleDorian L125 Mines RF Software");
            Add('@', "L75A Airport");     // L75A Airport
            Add('A', "L75 GENS");
            Add('B', "L75 ENS");
            Add('C', "L125 900MHz");
            Add('D', "L75A GENS");
            Add('E', "LanleDorian-RF");
            Add('F', "L75 With Digi");
            Add('G', "L75 Airport With Digi");

            return;
        }
    } // End Class UnitNameDictionary
} // End Namespace LanleDor.Core.Hardware
