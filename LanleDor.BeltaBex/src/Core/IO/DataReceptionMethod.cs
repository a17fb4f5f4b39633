namespace LanleDor.BeltaBex.Core.IO
{
    /// <summary>
    /// How the service receives the sensor data strings.
    /// </summary>
    public enum DataReceptionMethod
    {
        SerialPort,
        UdpPacket
    }
}
