/*
 * Builds and runs the SQL for sensor e-mail options, keyed by a sensor unique ID and a kind
 * string. Insert and Update share the parameter list from Values, at positions @p0 to @p5. The
 * three subquery constants turn names into IDs at fixed positions in that list. Get reads a row
 * back and fills in the message names only when the requested type carries them.
 */
using System;
using System.Linq;
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The SQL of the six sensor e-mail option repositories: one row per sensor and kind, pointing at
    /// an address group and, for the kinds with messages, at the on and off alert messages.
    /// </summary>
    internal static class SensorEmailOptionsTable
    {
        internal const string GroupByName = "(SELECT EmailAddressGroupID FROM EmailAddressGroups WHERE GroupName = @p3)";
        internal const string OnMessageByName = "(SELECT EmailMessageID FROM EmailMessages WHERE MessageName = @p4)";
        internal const string OffMessageByName = "(SELECT EmailMessageID FROM EmailMessages WHERE MessageName = @p5)";

        internal static T Get<T>(string kind, string uniqueID) where T : SensorEmailOptions, new()
        {
            // With no option row SingleOrDefault yields null for T. The LEFT JOINs leave an unset
            // group or message name null rather than dropping the row.
            return DbHelper.Query("SELECT o.IsEnabled, g.GroupName, m1.MessageName, m2.MessageName FROM SensorEmailOptions o "
                + "JOIN Sensors s ON s.SensorID = o.SensorID LEFT JOIN EmailAddressGroups g ON g.EmailAddressGroupID = o.EmailAddressGroupID "
                + "LEFT JOIN EmailMessages m1 ON m1.EmailMessageID = o.OnAlertEmailMessageID LEFT JOIN EmailMessages m2 ON m2.EmailMessageID = o.OffAlertEmailMessageID "
                + "WHERE s.UniqueID = @p0 AND o.OptionKind = @p1", r =>
                {
                    var options = new T { SensorUniqueID = uniqueID, IsEnabled = Convert.ToBoolean(r[0]), EmailAddressGroupName = r[1] as string };
                    // Plain option kinds still read the message columns but discard them.
                    if (options is SensorEmailOptionsWithMessages withMessages)
                    {
                        withMessages.OnAlertEmailMessageName = r[2] as string;
                        withMessages.OffAlertEmailMessageName = r[3] as string;
                    }
                    return options;
                }, uniqueID, kind).SingleOrDefault();
        }

        internal static void Insert(string kind, SensorEmailOptions options)
        {
            // An unknown unique ID selects no sensor, so nothing is inserted.
            DbHelper.Execute("INSERT INTO SensorEmailOptions (SensorID, OptionKind, IsEnabled, EmailAddressGroupID, OnAlertEmailMessageID, OffAlertEmailMessageID) "
                + "SELECT SensorID, @p1, @p2, " + GroupByName + ", " + OnMessageByName + ", " + OffMessageByName + " FROM Sensors WHERE UniqueID = @p0", Values(kind, options));
        }

        internal static void Update(string kind, SensorEmailOptions options)
        {
            DbHelper.Execute("UPDATE SensorEmailOptions SET IsEnabled = @p2, EmailAddressGroupID = " + GroupByName + ", OnAlertEmailMessageID = "
                + OnMessageByName + ", OffAlertEmailMessageID = " + OffMessageByName + " WHERE OptionKind = @p1 AND SensorID = (SELECT SensorID FROM Sensors WHERE UniqueID = @p0)", Values(kind, options));
        }

        private static object[] Values(string kind, SensorEmailOptions options)
        {
            var withMessages = options as SensorEmailOptionsWithMessages;
            // The order must match @p0 to @p5. Plain options pass null names, so the message
            // subqueries compare MessageName = NULL, find no row and store NULL IDs.
            return new object[] { options.SensorUniqueID, kind, options.IsEnabled, options.EmailAddressGroupName,
                withMessages == null ? null : withMessages.OnAlertEmailMessageName, withMessages == null ? null : withMessages.OffAlertEmailMessageName };
        }
    }
}
