/*
 * Inserts and updates a sensor's Emergency e-mail options, including the on-alert and off-alert
 * message names, by passing the kind string Emergency to SensorEmailOptionsTable.
 */
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The Emergency e-mail options of the sensors.
    /// </summary>
    public class EmergencySensorEmailOptionsRepository
    {
        public void InsertOptions(SensorEmailOptionsWithMessages options)
        {
            SensorEmailOptionsTable.Insert("Emergency", options);
        }

        public void UpdateOptions(SensorEmailOptionsWithMessages options)
        {
            SensorEmailOptionsTable.Update("Emergency", options);
        }
    }
}
