/*
 * Inserts or updates a sensor's Warning e-mail options through SensorEmailOptionsTable under the
 * kind key "Warning", including the on-alert and off-alert message names that
 * SensorEmailOptionsWithMessages carries.
 */
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The Warning e-mail options of the sensors.
    /// </summary>
    public class WarningSensorEmailOptionsRepository
    {
        public void InsertOptions(SensorEmailOptionsWithMessages options)
        {
            SensorEmailOptionsTable.Insert("Warning", options);
        }

        public void UpdateOptions(SensorEmailOptionsWithMessages options)
        {
            SensorEmailOptionsTable.Update("Warning", options);
        }
    }
}
