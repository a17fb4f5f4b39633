/*
 * Writes a sensor's RedAlert e-mail options, with their on-alert and off-alert message names,
 * through SensorEmailOptionsTable under the kind string RedAlert. Updates find the row by sensor
 * and kind.
 */
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The RedAlert e-mail options of the sensors.
    /// </summary>
    public class RedAlertSensorEmailOptionsRepository
    {
        public void InsertOptions(SensorEmailOptionsWithMessages options)
        {
            SensorEmailOptionsTable.Insert("RedAlert", options);
        }

        public void UpdateOptions(SensorEmailOptionsWithMessages options)
        {
            SensorEmailOptionsTable.Update("RedAlert", options);
        }
    }
}
