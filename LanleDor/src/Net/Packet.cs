namespace LanleDor.Net
{
    /// <summary>
    /// A message between the console and the service, such as REQUEST / SET EMERGENCY / {"ALL"}.
    /// </summary>
    public class Packet
    {
        public string Header { get; set; }

        public string Description { get; set; }

        public string[] Contents { get; set; }
    }
}
