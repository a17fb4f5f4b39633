using System.Collections.Generic;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The e-mail addresses, each held once.
    /// </summary>
    public class EmailAddressRepository
    {
        public List<EmailAddress> GetAddresses()
        {
            return DbHelper.Query("SELECT AddressString FROM EmailAddresses ORDER BY AddressString", r => new EmailAddress { AddressString = (string)r[0] });
        }

        /// <summary>
        /// The address, or null.
        /// </summary>
        public EmailAddress GetAddress(string addressString)
        {
            return GetAddresses().SingleOrDefault(a => a.AddressString == addressString);
        }

        public void InsertAddress(EmailAddress address)
        {
            DbHelper.Execute("INSERT INTO EmailAddresses (AddressString) VALUES (@p0)", address.AddressString);
        }

        /// <summary>
        /// An address holds nothing besides the address itself, which changes by renaming, so there
        /// is nothing to write.
        /// </summary>
        public void UpdateAddress(EmailAddress address)
        {
        }

        public void RenameAddress(string oldAddress, string newAddress)
        {
            DbHelper.Rename("EmailAddresses", "AddressString", oldAddress, newAddress, "e-mail address");
        }

        /// <summary>
        /// Deletes the address; it leaves the groups it was in.
        /// </summary>
        public void DeleteAddress(string addressString)
        {
            DbHelper.Execute("DELETE FROM EmailAddresses WHERE AddressString = @p0", addressString);
        }
    }
}
