/*
 * One process-wide flag, volatile so reads on other threads see the latest write.
 */
namespace LanleDor.BeltaBex.Console.Updating
{
    public static class UpdateSynchronizer
    {
        public static volatile bool IsUpdateInProgress = false;
    }
}
