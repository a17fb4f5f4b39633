/*
 * Checks once a day for a newer version and raises UpdateAvailable when the update client reports
 * one. Start and Stop control a one-minute timer. Each tick asks IsReadyToCheckUpdate, which
 * passes only at or after CheckAtHour and only if lastDayOfYearChecked isn't today. It then
 * queries the client with the running version. Errors are reported rather than thrown, and Dispose
 * drops subscribers and frees the timer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using T = System.Timers;
using System.Security.Cryptography;

using LanleDor.Updating;
using LanleDor.Diagnostics;

namespace LanleDor.BeltaBex.Console.Updating
{
    public class UpdateMonitor
    {
        private readonly IUpdateClient updateClient;
        private readonly T.Timer checkTimer = new T.Timer(60 * 1000);
        private int lastDayOfYearChecked;

        public UpdateMonitor(IUpdateClient updateClient)
        {
            this.updateClient = updateClient;
            checkTimer.Elapsed += new T.ElapsedEventHandler(CheckTimer_Elapsed);
            this.CheckAtHour = 12;    // default update time
        }

        private async void CheckTimer_Elapsed(object sender, T.ElapsedEventArgs e)
        {
            if (IsReadyToCheckUpdate())
            {
                // Recorded before the query, so a failed or slow check is not retried that day,
                // and later ticks skip while an await is pending.
                lastDayOfYearChecked = DateTime.Now.DayOfYear;

                try
                {
                    Version version = Utils.GetVersion();
                    if (await updateClient.IsUpdateAvailableAsync(version, null))
                    {
                        OnUpdateAvailable(EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    ErrorReporting.Report(ex);
                }
            }
        }

        public void Start()
        {
            this.checkTimer.Start();
        }

        public void Stop()
        {
            this.checkTimer.Stop();
        }

        public void Dispose()
        {
            this.UpdateAvailable = null;    // release the event handlers
            this.checkTimer.Dispose();
        }

        /// <summary>
        /// With CheckAtHour 12, a tick at 11:59 fails. The first tick at 12:00 passes and marks the
        /// day, and later ticks fail until noon the next day.
        /// </summary>
        private bool IsReadyToCheckUpdate()
        {
            // bail if update in progress
            if (UpdateSynchronizer.IsUpdateInProgress)
                return false;

            // return true if the current hour is at or past the update-at hour
            // and we have not checked on that date yet
            if (DateTime.Now.Hour >= CheckAtHour)
            {
                if (DateTime.Now.DayOfYear == lastDayOfYearChecked)
                    return false;

                return true;
            }

            return false;
        }

        public event EventHandler UpdateAvailable;

        private void OnUpdateAvailable(EventArgs e)
        {
            EventHandler handler = UpdateAvailable;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        // sets the hour (24-hour clock) to check for updates
        public int CheckAtHour { get; set; }

        public static readonly Range<int> ValidHours = new Range<int>(0, 23); // hours 0..23
    }
}
