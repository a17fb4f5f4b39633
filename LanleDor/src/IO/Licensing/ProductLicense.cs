/*
 * Decodes a licence key into an expiry date, feature flags and a sensor count, and writes
 * replacement keys to a UTF-16 licence file. Load stores the key and calls the overridable
 * FromKey, which, under Synchronizer, decides whether the key is indefinite and otherwise builds
 * the expiry date from hex digits taken from several positions in the key. GetDaysUntilExpire
 * turns that date into a count of whole days. IsExpired, IsAtWarningInterval and the grant
 * properties all build on that count. ChangeKey is the only member that writes the file, and it
 * loads the key before writing.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace LanleDor.IO.Licensing
{
    public class ProductLicense
    {
        /// <summary>
        /// A matching key has four groups of four uppercase hex digits joined by hyphens, so it is
        /// exactly 19 characters long; the digit readers below index up to position 18 and depend
        /// on that length.
        /// </summary>
        protected const string ValidationExpression =
            @"^[A-F0-9]{4}-[A-F0-9]{4}-[A-F0-9]{4}-[A-F0-9]{4}$";

        public const string DefaultKey = "0000-0000-0000-0000";

        private bool isLoaded = false;
        private bool isIndefinite;
        private string key;
        /// <summary>
        /// Starts at construction time; FromKey only assigns it for dated keys, so an indefinite
        /// key leaves whatever value was there before.
        /// </summary>
        private DateTime expirationDate = DateTime.Now;
        private readonly string licenseFilePath;
        /// <summary>
        /// FromKey holds this while it updates the expiry fields; the getters read those fields
        /// without taking it.
        /// </summary>
        protected readonly object Synchronizer = new object();

        /// <summary>
        /// Loads the key held in the licence file (UTF-16 text), or the default key when there is
        /// no file.
        /// </summary>
        public ProductLicense(string licenseFilePath)
        {
            this.licenseFilePath = licenseFilePath;
            this.Load(File.Exists(licenseFilePath) ? File.ReadAllText(licenseFilePath, Encoding.Unicode) : DefaultKey);
        }

        public static bool IsKeyValid(string key)
        {
            return Regex.IsMatch(key, ValidationExpression);
        }

        public string Key
        {
            get { return this.key; }
        }

        public bool IsLoaded
        {
            get { return this.isLoaded; }
            protected set { this.isLoaded = value; }
        }

        public bool IsExpired
        {
            get
            {
                if (this.isIndefinite)
                {
                    return false;
                }

                // GetDaysUntilExpire returns 0 once the expiry midnight has passed, so a licence
                // counts as expired from the start of its expiry day.
                return this.GetDaysUntilExpire() <= 0;
            }
        }

        public bool IsIndefinite
        {
            get { return this.isIndefinite; }
            protected set { this.isIndefinite = value; }
        }

        /// <summary>
        /// Get a value indicating whether the number of days left on the license
        /// is at or below any of the defined warning thresholds.
        /// </summary>
        public bool IsAtWarningInterval
        {
            get
            {
                if (this.isIndefinite)
                {
                    return false;
                }

                int daysLeft = this.GetDaysUntilExpire();

                // Each resource line must be an integer in invariant format, or int.Parse throws.
                // A match needs exact equality with the days left, so a line of 7 makes this true
                // only while GetDaysUntilExpire returns 7.
                using (StringReader sr = new StringReader(Properties.Resources.licensewarnings))
                {
                    while (sr.Peek() != -1)
                    {
                        int value = int.Parse(sr.ReadLine(), System.Globalization.CultureInfo.InvariantCulture);

                        if (value == daysLeft)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        // The grants are read from the key: its second character is a hex digit of feature flags
        // (1 XML, 2 web clients, 4 XML to FTP, 8 audio alerts) and its sixth the number of sensors.
        // A licence that is not loaded or has expired grants no feature and one sensor, the one
        // an expired licence keeps enabled.
        public bool IsXmlAllowed
        {
            get { return this.IsFeatureAllowed(1); }
        }

        public bool IsWebClientsAllowed
        {
            get { return this.IsFeatureAllowed(2); }
        }

        public bool IsXmlToFtpAllowed
        {
            get { return this.IsFeatureAllowed(4); }
        }

        public bool IsAudioAlertsAllowed
        {
            get { return this.IsFeatureAllowed(8); }
        }

        public int SensorsAllowed
        {
            // GetKeyDigit(5) reads the first digit of the second group; a digit of 0, or a
            // character that is not hex, still yields one sensor through Math.Max.
            get { return this.IsGranting ? System.Math.Max(1, this.GetKeyDigit(5)) : 1; }
        }

        private bool IsGranting
        {
            get { return this.isLoaded && !this.IsExpired; }
        }

        private bool IsFeatureAllowed(int flag)
        {
            // The flag is tested bitwise, so a digit of B (11 = 8 + 2 + 1) allows audio alerts,
            // web clients and XML but not XML to FTP.
            return this.IsGranting && (this.GetKeyDigit(1) & flag) != 0;
        }

        private int GetKeyDigit(int index)
        {
            int digit;
            // TryParse leaves digit at 0 when the character is not a hex digit, so a bad character
            // grants nothing rather than throwing.
            int.TryParse(this.key[index].ToString(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out digit);
            return digit;
        }

        public DateTime ExpirationDate
        {
            get { return this.expirationDate; }
            protected set { this.expirationDate = value; }
        }

        public void Load(string key)
        {
            // isLoaded is cleared first so that, if FromKey throws on a date that DateTime
            // rejects, the licence stays unloaded and grants nothing, even though key already
            // holds the new value.
            this.isLoaded = false;
            this.key = key;
            this.FromKey(key);
            this.isLoaded = true;
        }

        /// <summary>
        /// Loads the new key and writes it to the licence file.
        /// </summary>
        public virtual void ChangeKey(string newKey)
        {
            this.Load(newKey);
            // Load runs before the write, so a key whose date cannot be built throws before the
            // file is touched.
            File.WriteAllText(this.licenseFilePath, newKey, Encoding.Unicode);
        }

        protected virtual void FromKey(string key)
        {
            lock (this.Synchronizer)
            {
                // A first character of A marks the key as indefinite and skips date decoding
                // entirely.
                this.isIndefinite = this.IsKeyIndefinite(key);

                if (!this.isIndefinite)
                {
                    short year = this.GetExpirationYearFromKey(key);
                    byte month = this.GetExpirationMonthFromKey(key);
                    byte day = this.GetExpirationDayFromKey(key);

                    // A month above 12, or a day past the end of the month, makes this constructor
                    // throw ArgumentOutOfRangeException, which propagates out of Load.
                    this.expirationDate = new DateTime(year, month, day);
                }
            }
        }

        public virtual int GetDaysUntilExpire()
        {
            if (this.isIndefinite)
            {
                // An indefinite licence reports 0 here; IsExpired and IsAtWarningInterval check
                // isIndefinite first, so this 0 is not read as expiry.
                return 0;
            }

            if (this.expirationDate > DateTime.Now)
            {
                // Days truncates the remaining span and one is added, so an expiry 12 hours away
                // gives 0 + 1 = 1 day, and one 2.5 days away gives 2 + 1 = 3.
                return this.expirationDate.Subtract(DateTime.Now).Days + 1;
            }

            return 0;
        }

        protected virtual bool IsKeyIndefinite(string key)
        {
            return key[0] == 'A';
        }

        protected virtual short GetExpirationYearFromKey(string key)
        {
            short year = 0;

            // The year is three hex digits read from positions 6, 3 and 8, in that order, so it
            // ranges from 1 to 4095; a value that fails to parse, or is zero, falls back to 2000.
            StringBuilder sb = new StringBuilder(3);
            sb.Append(key[6]);
            sb.Append(key[3]);
            sb.Append(key[8]);

            short.TryParse(sb.ToString(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out year);

            return (year > 0) ? year : (short) 2000;
        }

        protected virtual byte GetExpirationMonthFromKey(string key)
        {
            byte month = 0;

            // The month is read from positions 13 and 18 as two hex digits, so 0 then C gives 12;
            // a value that fails to parse, or is zero, falls back to 12.
            StringBuilder sb = new StringBuilder(2);
            sb.Append(key[13]);
            sb.Append(key[18]);

            byte.TryParse(sb.ToString(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out month);

            return (month > 0) ? month : (byte) 12;
        }

        protected virtual byte GetExpirationDayFromKey(string key)
        {
            byte day = 0;

            // The day is read from positions 11 then 2, so 1 then F gives 31; a value that fails
            // to parse, or is zero, falls back to 31.
            StringBuilder sb = new StringBuilder(2);
            sb.Append(key[11]);
            sb.Append(key[2]);

            byte.TryParse(sb.ToString(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out day);

            return (day > 0) ? day : (byte) 31;
        }
    }
}
