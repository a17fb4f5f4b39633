/*
 * Carries one e-mail address string, as read back by the address group queries.
 */
namespace LanleDor.BeltaBex.DAL.Model
{
    public class EmailAddress
    {
        public string AddressString { get; set; }
    }
}
