/*
 * Inserts or updates a sensor's TestPass e-mail options by handing them to SensorEmailOptionsTable
 * under the kind key "TestPass"; every option kind goes through that same helper and differs only
 * by this key.
 */
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The TestPass e-mail options of the sensors.
    /// </summary>
    public class TestPassSensorEmailOptionsRepository
    {
        public void InsertOptions(SensorEmailOptions options)
        {
            SensorEmailOptionsTable.Insert("TestPass", options);
        }

        public void UpdateOptions(SensorEmailOptions options)
        {
            SensorEmailOptionsTable.Update("TestPass", options);
        }
    }
}
