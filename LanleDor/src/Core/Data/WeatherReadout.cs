namespace LanleDor.Core.Data
{
    /// <summary>
    /// The weather part of a sensor readout.
    /// </summary>
    public class WeatherReadout
    {
        public byte Ad { get; set; }

        public float Di { get; set; }

        public short Fcc { get; set; }

        public Energy Energy { get; set; }

        public float FccRate { get; set; }

        public byte Lhl { get; set; }

        public LightningAlert LightningAlert { get; set; }
    } // End Class WeatherReadout
} // End Namespace LanleDor.Core.Data
