/*
 * Creates the program data folder and the SQLite schema, recording in a SchemaVersion table how
 * many steps have run. RunRequiredMigrations reads the highest recorded version and runs every
 * later step from Steps in order, adding a version row after each, all inside one transaction that
 * is committed at the end or rolled back on any error.
 */
using System;
using System.IO;
using LanleDor.BeltaBex.Core.IO;
using LanleDor.BeltaBex.DAL.Repositories;
using Mono.Data.Sqlite;

namespace LanleDor.BeltaBex.DAL.Migrations
{
    /// <summary>
    /// Creates the database and brings its schema up to date. The console and the service both run
    /// this at start, maybe together: the version check and the steps run in one write transaction
    /// (BEGIN IMMEDIATE), so a second process waits and then finds nothing left to do.
    /// </summary>
    public static class MigrationHelper
    {
        /// <summary>
        /// Schema steps in order; step n brings the schema to version n + 1. Add steps, never edit one.
        /// </summary>
        private static readonly string[] Steps =
        {
            @"CREATE TABLE Sensors (SensorID INTEGER PRIMARY KEY, UniqueID TEXT NOT NULL UNIQUE, DisplayName TEXT,
                IsEnabled INTEGER NOT NULL, IsPrimary INTEGER NOT NULL, Latitude REAL NOT NULL, Longitude REAL NOT NULL,
                IsArchivingEnabled INTEGER NOT NULL, ArchiveThreshold TEXT, XmlFolderPath TEXT,
                UseLiveDataFolderForStormLogging INTEGER NOT NULL);
            CREATE TABLE EmailAddresses (EmailAddressID INTEGER PRIMARY KEY, AddressString TEXT NOT NULL UNIQUE);
            CREATE TABLE EmailAddressGroups (EmailAddressGroupID INTEGER PRIMARY KEY, GroupName TEXT NOT NULL UNIQUE);
            CREATE TABLE EmailAddressGroupAddresses (
                EmailAddressGroupID INTEGER NOT NULL REFERENCES EmailAddressGroups ON DELETE CASCADE,
                EmailAddressID INTEGER NOT NULL REFERENCES EmailAddresses ON DELETE CASCADE,
                PRIMARY KEY (EmailAddressGroupID, EmailAddressID));
            CREATE TABLE EmailMessages (EmailMessageID INTEGER PRIMARY KEY, MessageName TEXT NOT NULL UNIQUE,
                UseCustomSubject INTEGER NOT NULL, CustomSubject TEXT, MessageBody TEXT);
            CREATE TABLE SensorEmailOptions (
                SensorID INTEGER NOT NULL REFERENCES Sensors ON DELETE CASCADE, OptionKind TEXT NOT NULL,
                IsEnabled INTEGER NOT NULL, EmailAddressGroupID INTEGER REFERENCES EmailAddressGroups,
                OnAlertEmailMessageID INTEGER REFERENCES EmailMessages, OffAlertEmailMessageID INTEGER REFERENCES EmailMessages,
                PRIMARY KEY (SensorID, OptionKind));
            CREATE TABLE SensorEmailTimeAllowances (SensorEmailTimeAllowanceID INTEGER PRIMARY KEY,
                SensorID INTEGER NOT NULL REFERENCES Sensors ON DELETE CASCADE,
                IsEnabled INTEGER NOT NULL, DayOfWeek INTEGER NOT NULL, StartTime TEXT, EndTime TEXT);
            CREATE TABLE EmailSensorGroups (EmailSensorGroupID INTEGER PRIMARY KEY, Name TEXT NOT NULL UNIQUE);
            CREATE TABLE EmailSensorGroupSensors (
                EmailSensorGroupID INTEGER NOT NULL REFERENCES EmailSensorGroups ON DELETE CASCADE,
                SensorID INTEGER NOT NULL REFERENCES Sensors ON DELETE CASCADE,
                PRIMARY KEY (EmailSensorGroupID, SensorID));
            CREATE TABLE EmailSensorGroupEmailOptions (
                EmailSensorGroupID INTEGER PRIMARY KEY REFERENCES EmailSensorGroups ON DELETE CASCADE,
                IsEnabled INTEGER NOT NULL, EmailAddressGroupID INTEGER REFERENCES EmailAddressGroups,
                OnAlertEmailMessageID INTEGER REFERENCES EmailMessages, OffAlertEmailMessageID INTEGER REFERENCES EmailMessages);
            CREATE TABLE EmailSensorGroupEmailTimeAllowances (EmailSensorGroupEmailTimeAllowanceID INTEGER PRIMARY KEY,
                EmailSensorGroupID INTEGER NOT NULL REFERENCES EmailSensorGroups ON DELETE CASCADE,
                IsEnabled INTEGER NOT NULL, DayOfWeek INTEGER NOT NULL, StartTime TEXT, EndTime TEXT);
            CREATE TABLE ArchiveGroups (ArchiveGroupID INTEGER PRIMARY KEY, GroupName TEXT NOT NULL UNIQUE);
            CREATE TABLE ArchiveGroupSensors (
                ArchiveGroupID INTEGER NOT NULL REFERENCES ArchiveGroups ON DELETE CASCADE,
                SensorID INTEGER NOT NULL REFERENCES Sensors ON DELETE CASCADE,
                PRIMARY KEY (ArchiveGroupID, SensorID));
            CREATE TABLE AudioAlertGroups (AudioAlertGroupID INTEGER PRIMARY KEY, GroupName TEXT NOT NULL UNIQUE);
            CREATE TABLE AudioAlertGroupSensors (
                AudioAlertGroupID INTEGER NOT NULL REFERENCES AudioAlertGroups ON DELETE CASCADE,
                SensorID INTEGER NOT NULL REFERENCES Sensors ON DELETE CASCADE,
                PRIMARY KEY (AudioAlertGroupID, SensorID));"
        };

        public static void RunRequiredMigrations()
        {
            // CreateDirectory does nothing when the folder exists, so it runs on every start.
            Directory.CreateDirectory(BeltaBexConfiguration.ProgramDataDirectory);
            using (SqliteConnection connection = DbHelper.Connect())
            {
                // The write lock is taken before the version is read; with a plain BEGIN two
                // processes could both read the same version and both run the same step.
                DbHelper.Execute(connection, "BEGIN IMMEDIATE");
                try
                {
                    // SQLite schema changes are transactional, so a failed first run rolls back
                    // this table too.
                    DbHelper.Execute(connection, "CREATE TABLE IF NOT EXISTS SchemaVersion (Version INTEGER NOT NULL)");
                    // On a new database the table is empty, MAX gives NULL and IFNULL turns it
                    // into 0; SQLite returns integers as Int64, hence the cast to long.
                    long version = (long)DbHelper.Scalar(connection, "SELECT IFNULL(MAX(Version), 0) FROM SchemaVersion");
                    // With one step, version 0 runs Steps[0] and records 1; version 1 runs
                    // nothing; a version above Steps.Length also runs nothing.
                    for (long step = version; step < Steps.Length; step++)
                    {
                        // Steps[0] holds all the CREATE TABLE statements as one text passed in a
                        // single call.
                        DbHelper.Execute(connection, Steps[step]);
                        // The version row follows its step in the same transaction, so a step and
                        // its record commit or roll back together.
                        DbHelper.Execute(connection, "INSERT INTO SchemaVersion (Version) VALUES (@p0)", step + 1);
                    }
                    DbHelper.Execute(connection, "COMMIT");
                }
                catch
                {
                    // Rollback undoes every step of this run, leaving the schema at its previous
                    // version, and the error is rethrown to the caller.
                    DbHelper.Execute(connection, "ROLLBACK");
                    throw;
                }
            }
        }
    }
}
