/*
 * Inserts and updates a sensor's e-mail options of the DataOld kind by handing them to
 * SensorEmailOptionsTable with that kind string. An update changes nothing until a DataOld row
 * exists for the sensor.
 */
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The DataOld e-mail options of the sensors.
    /// </summary>
    public class DataOldSensorEmailOptionsRepository
    {
        public void InsertOptions(SensorEmailOptions options)
        {
            SensorEmailOptionsTable.Insert("DataOld", options);
        }

        public void UpdateOptions(SensorEmailOptions options)
        {
            SensorEmailOptionsTable.Update("DataOld", options);
        }
    }
}
