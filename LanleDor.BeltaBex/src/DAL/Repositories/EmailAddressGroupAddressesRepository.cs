/*
 * Maintains the links between e-mail addresses and address groups. Both sides are given by their
 * text keys, the address string and the group name, and are turned into IDs inside the SQL itself,
 * so callers never handle IDs. Values are passed to DbHelper as parameters, filling @p0 and @p1 in
 * order.
 */
using System.Collections.Generic;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// Which e-mail addresses belong to which group.
    /// </summary>
    public class EmailAddressGroupAddressesRepository
    {
        public void AddAddressToGroup(string addressString, string groupName)
        {
            // The comma join yields a row only when both the address and the group exist, so an
            // unknown address or group inserts nothing and raises no error.
            DbHelper.Execute("INSERT INTO EmailAddressGroupAddresses (EmailAddressGroupID, EmailAddressID) SELECT g.EmailAddressGroupID, a.EmailAddressID "
                + "FROM EmailAddressGroups g, EmailAddresses a WHERE a.AddressString = @p0 AND g.GroupName = @p1", addressString, groupName);
        }

        public void RemoveAddressFromGroup(string addressString, string groupName)
        {
            DbHelper.Execute("DELETE FROM EmailAddressGroupAddresses WHERE EmailAddressID = (SELECT EmailAddressID FROM EmailAddresses WHERE AddressString = @p0) "
                + "AND EmailAddressGroupID = (SELECT EmailAddressGroupID FROM EmailAddressGroups WHERE GroupName = @p1)", addressString, groupName);
        }

        public List<EmailAddress> GetAddressesInGroup(string groupName)
        {
            return DbHelper.Query("SELECT a.AddressString FROM EmailAddresses a JOIN EmailAddressGroupAddresses m ON m.EmailAddressID = a.EmailAddressID "
                + "JOIN EmailAddressGroups g ON g.EmailAddressGroupID = m.EmailAddressGroupID WHERE g.GroupName = @p0 ORDER BY a.AddressString",
                r => new EmailAddress { AddressString = (string)r[0] }, groupName);
        }
    }
}
