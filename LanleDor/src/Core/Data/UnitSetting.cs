namespace LanleDor.Core.Data
{
    /// <summary>
    /// The firmware setting and the physical switch value of a unit.
    /// </summary>
    public class UnitSetting
    {
        public UnitSetting(UnitSettingSwitch setting, byte switchValue)
        {
            this.Setting = setting;
            this.SwitchValue = switchValue;
        }

        public UnitSettingSwitch Setting { get; private set; }

        public byte SwitchValue { get; private set; }
    } // End Class UnitSetting
} // End Namespace LanleDor.Core.Data
