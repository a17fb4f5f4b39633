using System;
using System.IO;
using LanleDor.BeltaBex.DAL.Migrations;

namespace LanleDor.Tests.BeltaBexCore
{
    /// <summary>
    /// Points |ProgramDataDirectory| at a new temporary folder (not yet created) for one test.
    /// </summary>
    public abstract class TempProgramData : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "beltabex-" + Guid.NewGuid().ToString("N"), "BeltaBex");

        protected TempProgramData(bool migrate = true)
        {
            AppDomain.CurrentDomain.SetData("|ProgramDataDirectory|", Folder);
            if (migrate)
            {
                MigrationHelper.RunRequiredMigrations();
            }
        }

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(Folder), true);
        }
    }
}
