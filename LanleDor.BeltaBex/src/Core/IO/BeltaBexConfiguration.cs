using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LanleDor.BeltaBex.Core.Media;
using LanleDor.Core.Data;
using LanleDor.IO;
using LanleDor.UI.Media;

namespace LanleDor.BeltaBex.Core.IO
{
    /// <summary>
    /// The BeltaBex settings, kept in beltabex.ini in the program data folder: one obfuscated text
    /// of "[Name]=value" lines, one per property, the format the archive viewer reads.
    /// </summary>
    public class BeltaBexConfiguration
    {
        /// <summary>
        /// The file is read once, on the first access of Default, and Lazy's default mode lets only
        /// one thread run this loader.
        /// </summary>
        private static readonly Lazy<BeltaBexConfiguration> defaultConfiguration = new Lazy<BeltaBexConfiguration>(() =>
        {
            var configuration = new BeltaBexConfiguration();
            configuration.Load();
            return configuration;
        });

        /// <summary>
        /// The settings shared by the whole program, loaded on first use.
        /// </summary>
        public static BeltaBexConfiguration Default
        {
            get { return defaultConfiguration.Value; }
        }

        /// <summary>
        /// The folder that the programs put under the AppDomain key |ProgramDataDirectory|.
        /// </summary>
        public static string ProgramDataDirectory
        {
            // The key must be set in the AppDomain before first use. Backslashes become the
            // platform separator, so a Windows-style path also works where the separator is '/'.
            get { return ((string)AppDomain.CurrentDomain.GetData("|ProgramDataDirectory|")).Replace('\\', Path.DirectorySeparatorChar); }
        }

        private static string FilePath
        {
            get { return Path.Combine(ProgramDataDirectory, "beltabex.ini"); }
        }

        public void Load()
        {
            if (!File.Exists(FilePath))
            {
                // Nothing saved yet: loading gives back the defaults, so a cancelled edit is undone.
                var defaults = new BeltaBexConfiguration();
                // Each setting is copied from a fresh instance, so the property initializers below
                // are the one place defaults come from.
                foreach (PropertyInfo property in GetSettings())
                {
                    property.SetValue(this, property.GetValue(defaults));
                }
                return;
            }

            // Lines split only on the platform newline, and blank lines drop out.
            string[] lines = Obfuscator.Unobfuscate(File.ReadAllText(FilePath)).Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                // Only the first '=' ends the key, so a value may itself contain '='.
                int separator = line.IndexOf('=');
                // For example, "[SerialPort]=COM3" has its separator at 12, so key "[serialport]"
                // matches property SerialPort and "COM3" is assigned. Lines with no '=' or an
                // unknown name are skipped, and settings absent from the file keep their current
                // value.
                PropertyInfo property = separator < 0 ? null : GetSettings().FirstOrDefault(p => ("[" + p.Name + "]").ToLowerInvariant() == line.Substring(0, separator).ToLowerInvariant());
                if (property != null)
                {
                    property.SetValue(this, FromText(property.PropertyType, line.Substring(separator + 1)));
                }
            }
        }

        public void Save()
        {
            // Every setting is written in the order GetProperties returns them. That order doesn't
            // matter on reading, since lines are matched by name.
            IEnumerable<string> lines = GetSettings().Select(p => "[" + p.Name + "]=" + ToText(p.GetValue(this)));
            // Creating the folder first lets the first save succeed where the folder doesn't exist
            // yet; CreateDirectory does nothing if it does.
            Directory.CreateDirectory(ProgramDataDirectory);
            File.WriteAllText(FilePath, Obfuscator.Obfuscate(string.Join(System.Environment.NewLine, lines)));
        }

        private static IEnumerable<PropertyInfo> GetSettings()
        {
            // Only public instance properties count as settings, so the static Default and
            // ProgramDataDirectory are left out.
            return typeof(BeltaBexConfiguration).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Lists are joined by commas; an alert sound is "Alert|IsEnabled|RepeatCount|RepeatIndefinitely|Uri"
        /// and a sound time allowance "StartHour|EndHour|Day,Day".
        /// </summary>
        private static string ToText(object value)
        {
            if (value is List<string> list)
            {
                return string.Join(",", list);
            }
            if (value is AlertSound sound)
            {
                return string.Join("|", sound.Alert, sound.IsEnabled, sound.RepeatCount, sound.RepeatIndefinitely,
                    sound.SoundFileUri == null ? string.Empty : sound.SoundFileUri.AbsoluteUri);
            }
            if (value is SoundTimeAllowance allowance)
            {
                return string.Join("|", allowance.StartHour, allowance.EndHour, string.Join(",", allowance.Days));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(Type type, string text)
        {
            if (type == typeof(List<string>))
            {
                // Empty entries are dropped, so an empty value reads back as an empty list.
                return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            // The split stops at five parts, so an alert sound's URI stays whole even if it
            // contains '|'. For example, "Warning|True|3|False|" gives Warning, enabled, 3
            // repeats, not indefinite, and a null URI from the empty fifth part.
            string[] parts = text.Split(new[] { '|' }, 5);
            if (type == typeof(AlertSound))
            {
                return new AlertSound
                {
                    Alert = (LightningAlert)Enum.Parse(typeof(LightningAlert), parts[0]),
                    IsEnabled = bool.Parse(parts[1]),
                    RepeatCount = int.Parse(parts[2], CultureInfo.InvariantCulture),
                    RepeatIndefinitely = bool.Parse(parts[3]),
                    SoundFileUri = parts[4].Length == 0 ? null : new Uri(parts[4])
                };
            }
            if (type == typeof(SoundTimeAllowance))
            {
                var allowance = new SoundTimeAllowance
                {
                    StartHour = int.Parse(parts[0], CultureInfo.InvariantCulture),
                    EndHour = int.Parse(parts[1], CultureInfo.InvariantCulture)
                };
                // For example, "8|20|Monday,Friday" gives StartHour 8, EndHour 20 and days Monday
                // and Friday. An empty third part leaves Days empty.
                foreach (string day in parts[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    allowance.Days.Add((DayOfWeek)Enum.Parse(typeof(DayOfWeek), day));
                }
                return allowance;
            }
            if (type.IsEnum)
            {
                // Enums are stored by member name, as Convert.ToString wrote them, so renaming a
                // member stops older files from reading back.
                return Enum.Parse(type, text);
            }
            // Strings, ints and bools use the invariant culture, as ToText does, so a file reads
            // back the same under any locale.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        public bool IsLockingSensitiveOps { get; set; }
        public string MainPassword { get; set; } = string.Empty;

        public DataReceptionMethod DataReceiveMethod { get; set; } = DataReceptionMethod.SerialPort;
        public string SerialPort { get; set; } = "COM1";
        public string UdpAddress { get; set; } = string.Empty;
        public string ClientConnectionsAddress { get; set; } = string.Empty;
        public bool IsReportingToLanleDor { get; set; }
        public int ReportServerIndex { get; set; }
        public bool IsForwardingData { get; set; }
        public List<string> ForwardAddresses { get; set; } = new List<string>();

        public bool IsUsingGpsiNotification { get; set; }
        public int GpsiSiteId { get; set; }
        public string GpsiUserName { get; set; } = string.Empty;
        public string GpsiPassword { get; set; } = string.Empty;
        public string GpsiUniqueID { get; set; } = string.Empty;

        public bool IsUsingEzGoNotification { get; set; }
        public int EzGoSiteID { get; set; }
        public string EzGoUserName { get; set; } = string.Empty;
        public string EzGoPassword { get; set; } = string.Empty;
        public string EzGoUniqueID { get; set; } = string.Empty;

        public bool IsUsingAlertSounds { get; set; }
        public AlertSound AllClearSoundParams { get; set; } = new AlertSound { Alert = LightningAlert.AllClear };
        public AlertSound WarningSoundParams { get; set; } = new AlertSound { Alert = LightningAlert.Warning };
        public AlertSound RedAlertSoundParams { get; set; } = new AlertSound { Alert = LightningAlert.RedAlert };
        /// <summary>
        /// By default sounds are allowed from hour 0 to 23 but with no days listed.
        /// </summary>
        public SoundTimeAllowance SoundTimeAllowance { get; set; } = new SoundTimeAllowance { EndHour = 23 };

        public bool IsUsingEmailNotification { get; set; }
        public string MailServerAddress { get; set; } = string.Empty;
        public int MailServerPort { get; set; } = 25;
        public bool IsMailServerUsingSsl { get; set; }
        public bool HideEmailRecipients { get; set; }
        public string MailServerUserName { get; set; } = string.Empty;
        public string MailServerPassword { get; set; } = string.Empty;
        public string MailServerSendAs { get; set; } = string.Empty;

        public string ArchiveFolderPath { get; set; } = string.Empty;
        public bool IsUsingXmlToFtp { get; set; }
        public string FtpServerAddress { get; set; } = string.Empty;
        public int FtpServerPort { get; set; } = 21;
        public string FtpServerUsername { get; set; } = string.Empty;
        public string FtpServerPassword { get; set; } = string.Empty;
        public int FtpUploadInterval { get; set; }
        public List<string> FtpSensorList { get; set; } = new List<string>();

        public bool LicenseAutoRenewal { get; set; }
        public string LicenseAutoRenewalAccountId { get; set; } = string.Empty;
        public bool UseEmailForLicensing { get; set; }
        public string LicenseEmailGroupName { get; set; } = string.Empty;

        public UpdateCheckOption UpdateCheckOption { get; set; }
        public int UpdateCheckHour { get; set; }

        public string SensorSortProperty { get; set; } = "OrderAdded";
        public string SensorSortDirection { get; set; } = "Ascending";
    }
}
