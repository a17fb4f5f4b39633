/*
 * The handler signature for license events: a sender and a LicenseEventArgs.
 */
namespace LanleDor.IO.Licensing
{
    public delegate void LicenseEventHandler(object sender, LicenseEventArgs e);
}
