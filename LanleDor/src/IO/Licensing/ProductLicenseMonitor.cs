/*
 * Re-examines a shared ProductLicense on a timer and raises static events when the licence has
 * expired, has reached a warning day, was renewed automatically, or needs nothing. License must be
 * assigned before Start or PerformLicenseCheck, and LicenseService and AutoRenewalAccountID must
 * be set before any renewal. Each check locks the licence instance and tries an automatic renewal
 * when expiry or a warning day applies and renewal is configured; otherwise it falls back to a
 * one-time notification. Notification state lives in static fields for the life of the process and
 * is shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Timers;

using LanleDor.Diagnostics;

namespace LanleDor.IO.Licensing
{
    public static class ProductLicenseMonitor
    {
        /// <summary>
        /// One hour, in milliseconds.
        /// </summary>
        private const double DefaultCheckInterval = 3600000;

        private static event LicenseEventHandler licenseExpired;

        private static event LicenseEventHandler licenseAtWarningInterval;

        private static event LicenseEventHandler licenseCheckPerformed;

        private static event LicenseEventHandler licenseAutoRenewed;

        private static Timer licenseCheckTimer = new Timer();
        /// <summary>
        /// Holds the day counts for which a warning has been raised. The shown code never clears
        /// it, so each count is announced at most once per process, even across renewals.
        /// </summary>
        private static List<int> intervalsUserNotifiedOf = new List<int>();
        /// <summary>
        /// Set when the expired event fires; nothing here resets it.
        /// </summary>
        private static bool isUserWarnedOfExpiration = false;

        /// <summary>
        /// Wires the timer before any member runs, so Start only has to call Timer.Start.
        /// </summary>
        static ProductLicenseMonitor()
        {
            licenseCheckTimer.Elapsed += new ElapsedEventHandler(LicenseCheckTimerElapsed);
            Interval = DefaultCheckInterval;
        }

        /// <summary>
        /// Exceptions from a check are passed to ErrorReporting.Report rather than propagating out
        /// of the timer handler.
        /// </summary>
        private static void LicenseCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                PerformLicenseCheck();
            }
            catch (Exception ex)
            {
                ErrorReporting.Report(ex);
            }
        }

        public static void PerformLicenseCheck()
        {
            // Locking the licence instance serialises timer-driven checks with calls from Start
            // and other callers; a null License makes the lock statement throw.
            lock (License)
            {
                if (RequiresLicenseExpirationNotification)
                {
                    if (IsAutoRenewAvailable)
                    {
                        // A successful renewal raises only LicenseAutoRenewed, with no expiry or
                        // warning event on this check.
                        if (RenewLicense())
                        {
                            OnLicenseAutoRenewed(new LicenseEventArgs(License));
                        }
                        else
                        {
                            RaiseLicenseExpirationNotification();
                        }
                    }
                    else
                    {
                        RaiseLicenseExpirationNotification();
                    }
                }
                else
                {
                    OnLicenseCheckPerformed(new LicenseEventArgs(License));
                }
            }
        }

        public static bool RenewLicense()
        {
            bool wasRenewed = false;
            // new Guid throws when the account ID is null or not in a GUID format; this public
            // method does not check IsAutoRenewAvailable itself.
            string key = LicenseService.GetLicenseKey(new Guid(AutoRenewalAccountID));

            // Only a non-empty key that differs from the current one counts as a renewal;
            // ChangeKey also writes it to the licence file.
            if (!string.IsNullOrEmpty(key) && (key != License.Key))
            {
                License.ChangeKey(key);
                wasRenewed = true;
            }

            return wasRenewed;
        }

        private static void RaiseLicenseExpirationNotification()
        {
            // Once the expired event has fired, later checks on an expired licence fall through to
            // the warning branch, where the day count is 0.
            if (License.IsExpired && !isUserWarnedOfExpiration)
            {
                isUserWarnedOfExpiration = true;
                OnLicenseExpired(new LicenseEventArgs(License));
            }
            else if (License.IsAtWarningInterval)
            {
                int daysLeft = License.GetDaysUntilExpire();

                // The day count is the key for skipping repeats, so when the check runs several
                // times on the same day only the first run raises the event.
                if (!intervalsUserNotifiedOf.Contains(daysLeft))
                {
                    intervalsUserNotifiedOf.Add(daysLeft);
                    OnLicenseAtWarningInterval(new LicenseEventArgs(License));
                }
            }
        }

        public static double Interval
        {
            get { return licenseCheckTimer.Interval; }
            set { licenseCheckTimer.Interval = value; }
        }

        public static ProductLicense License
        {
            get;
            set;
        }

        private static bool RequiresLicenseExpirationNotification
        {
            get
            {
                // Both properties return false for an indefinite licence, so such a licence only
                // ever produces LicenseCheckPerformed.
                return (License.IsExpired || License.IsAtWarningInterval);
            }
        }

        public static LicenseService LicenseService
        {
            get;
            set;
        }

        public static bool AutoRenew
        {
            get;
            set;
        }

        public static string AutoRenewalAccountID
        {
            get;
            set;
        }

        private static bool IsAutoRenewAvailable
        {
            get
            {
                return AutoRenew && !string.IsNullOrEmpty(AutoRenewalAccountID);
            }
        }

        public static event LicenseEventHandler LicenseExpired
        {
            add { licenseExpired += value; }
            remove { licenseExpired -= value; }
        }

        public static event LicenseEventHandler LicenseAtWarningInterval
        {
            add { licenseAtWarningInterval += value; }
            remove { licenseAtWarningInterval -= value; }
        }

        public static event LicenseEventHandler LicenseCheckPerformed
        {
            add { licenseCheckPerformed += value; }
            remove { licenseCheckPerformed -= value; }
        }

        public static event LicenseEventHandler LicenseAutoRenewed
        {
            add { licenseAutoRenewed += value; }
            remove { licenseAutoRenewed -= value; }
        }

        public static void Start()
        {
            Start(false);
        }

        /// <summary>
        /// When performCheck is true, the first check runs synchronously on the caller's thread
        /// before the timer starts, and any exception it throws reaches the caller.
        /// </summary>
        public static void Start(bool performCheck)
        {
            if (License != null)
            {
                if (performCheck)
                {
                    PerformLicenseCheck();
                }

                licenseCheckTimer.Start();
            }
            else
            {
                throw new ArgumentNullException("The ProductLicense cannot be null.");
            }
        }

        public static void Stop()
        {
            licenseCheckTimer.Stop();
        }

        private static void OnLicenseExpired(LicenseEventArgs e)
        {
            if (licenseExpired != null)
            {
                // The class is static and has no instance, so every event is raised with a null
                // sender.
                licenseExpired(null, e);
            }
        }

        private static void OnLicenseAtWarningInterval(LicenseEventArgs e)
        {
            if (licenseAtWarningInterval != null)
            {
                licenseAtWarningInterval(null, e);
            }
        }

        private static void OnLicenseCheckPerformed(LicenseEventArgs e)
        {
            if (licenseCheckPerformed != null)
            {
                licenseCheckPerformed(null, e);
            }
        }

        private static void OnLicenseAutoRenewed(LicenseEventArgs e)
        {
            if (licenseAutoRenewed != null)
            {
                licenseAutoRenewed(null, e);
            }
        }
    }
}
