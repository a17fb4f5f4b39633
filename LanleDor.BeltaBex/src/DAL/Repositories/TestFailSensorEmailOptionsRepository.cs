/*
 * Inserts or updates a sensor's TestFail e-mail options by handing them to SensorEmailOptionsTable
 * under the kind key "TestFail"; every option kind goes through that same helper and differs only
 * by this key.
 */
using LanleDor.BeltaBex.DAL.Model;

namespace LanleDor.BeltaBex.DAL.Repositories
{
    /// <summary>
    /// The TestFail e-mail options of the sensors.
    /// </summary>
    public class TestFailSensorEmailOptionsRepository
    {
        public void InsertOptions(SensorEmailOptions options)
        {
            SensorEmailOptionsTable.Insert("TestFail", options);
        }

        public void UpdateOptions(SensorEmailOptions options)
        {
            SensorEmailOptionsTable.Update("TestFail", options);
        }
    }
}
