/*
 * Modal dialog where the user picks a view option: show all, a lightning or emergency alert level,
 * or one of four energy options with greater-than and less-than bounds. OK runs InputIsValid and
 * closes with DialogResult true only when the input fits the chosen option. Otherwise it shows the
 * error message and stays open. After it closes, the caller reads SelectedViewOption and the
 * matching detail properties, which read the controls directly.
 */
using System.Windows;
using LanleDor.Core.Data;
using LanleDor.BeltaBex.Console.Controls;

namespace LanleDor.BeltaBex.Console.Windows
{
    public partial class ViewOptionsWindow : Window
    {
        public ViewOptionsWindow()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            string errorMsg;
            if (InputIsValid(out errorMsg))
            {
                DialogResult = true;
                return;
            }

            MessageBox.Show(errorMsg, "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Checks the radio buttons in the same order as SelectedViewOption and judges only the
        /// first checked one. GetValueOrDefault(false) treats an unset IsChecked as unchecked. For
        /// example, with lightning checked and the alert combo at index -1, it returns false with
        /// the lightning message, while any index from 0 up passes.
        /// </summary>
        private bool InputIsValid(out string errorMsg)
        {
            if (showAllRadioButton.IsChecked.GetValueOrDefault(false))
            {
                errorMsg = string.Empty;
                return true;
            }

            if (lightningThreatRadioButton.IsChecked.GetValueOrDefault(false))
            {
                if (lightningStatusComboBox.SelectedIndex == -1)
                {
                    errorMsg = "A lightning alert level must be selected.";
                    return false;
                }
                errorMsg = string.Empty;
                return true;
            }

            if (emergencyRadioButton.IsChecked.GetValueOrDefault(false))
            {
                if (emergencyStatusComboBox.SelectedIndex == -1)
                {
                    errorMsg = "An emergency alert level must be selected.";
                    return false;
                }
                errorMsg = string.Empty;
                return true;
            }

            if (adRadioButton.IsChecked.GetValueOrDefault(false)
                || diRadioButton.IsChecked.GetValueOrDefault(false)
                || fccRadioButton.IsChecked.GetValueOrDefault(false)
                || lhlRadioButton.IsChecked.GetValueOrDefault(false))
            {
                // Both bounds must pass IsDecimal, since EnergyGreaterThanValue and
                // EnergyLessThanValue call float.Parse on the same text.
                if (StringExtensions.IsDecimal(valueGreaterThanTextBox.Text) && StringExtensions.IsDecimal(valueLessThanTextBox.Text))
                {
                    errorMsg = string.Empty;
                    return true;
                }
                errorMsg = "Both the greater than value and the less than value for energy must be in numeric format.";
                return false;
            }

            // Reached only when no option radio button is checked.
            errorMsg = "A view option must be selected.";
            return false;
        }

        public ViewOption SelectedViewOption
        {
            get
            {
                if (showAllRadioButton.IsChecked.GetValueOrDefault(false))
                    return ViewOption.All;
                if (lightningThreatRadioButton.IsChecked.GetValueOrDefault(false))
                    return ViewOption.Lightning;
                if (emergencyRadioButton.IsChecked.GetValueOrDefault(false))
                    return ViewOption.Emergency;
                if (adRadioButton.IsChecked.GetValueOrDefault(false))
                    return ViewOption.Ad;
                if (diRadioButton.IsChecked.GetValueOrDefault(false))
                    return ViewOption.Di;
                if (fccRadioButton.IsChecked.GetValueOrDefault(false))
                    return ViewOption.Fcc;
                if (lhlRadioButton.IsChecked.GetValueOrDefault(false))
                    return ViewOption.Lhl;
                // Fallback when nothing is checked; after a successful OK, one of the branches
                // above has matched.
                return ViewOption.All;
            }
        }

        public LightningAlert SelectedLightningThreat
        {
            get
            {
                // Combo index maps to alert level: 0 AllClear, 1 Caution, 2 Warning, 3 RedAlert.
                // An index of -1 (no selection) or any other index gives Unknown.
                switch (lightningStatusComboBox.SelectedIndex)
                {
                    case 0:
                        return LightningAlert.AllClear;
                    case 1:
                        return LightningAlert.Caution;
                    case 2:
                        return LightningAlert.Warning;
                    case 3:
                        return LightningAlert.RedAlert;
                    default:
                        return LightningAlert.Unknown;
                }
            }
        }

        public bool IsViewAllEmergencySelected
        {
            // Index 0 of the emergency combo means view all levels; -1 or any other index gives
            // false.
            get { return emergencyStatusComboBox.SelectedIndex == 0; }
        }

        public float EnergyGreaterThanValue
        {
            // float.Parse throws on text it cannot read, so read this only after OK succeeded with
            // an energy option checked.
            get { return float.Parse(valueGreaterThanTextBox.Text); }
        }

        public float EnergyLessThanValue
        {
            get { return float.Parse(valueLessThanTextBox.Text); }
        }
    }
}
