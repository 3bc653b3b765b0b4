/*
 * Dialog for creating a technique or editing one, built on a dictionary of base techniques keyed
 * by name. One constructor starts from blank fields; the other fills them from an existing
 * technique and disables them when it is not editable. On OK the inputs are parsed and
 * range-checked, and the prescribed dose is stored as a ratio to a reference dose chosen by boost
 * and base technique. A new Technique is then built, and the caller reads OK and Technique after
 * the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PASSOS
{
    public partial class TechAddWindow : Window
    {
        /// <summary>
        /// Dictionary of technique names and the collection of associated techniques.
        /// </summary>
        private Dictionary<string, Technique> baseTechniques;

        /// <summary>
        /// Technique object of which the properties are to be set.
        /// </summary>
        private Technique technique;

        /// <summary>
        /// Null after the first constructor until OK succeeds. After a successful OK it is either a
        /// new object or, for a locked named technique, the one passed in with only Listed changed.
        /// </summary>
        public Technique Technique
        {
            get
            {
                return technique;
            }
        }

        /// <summary>
        /// Indicates whether the user successfully created or entered valid settings for the technique.
        /// </summary>
        public bool OK;

        /// <summary>
        /// Open comparably empty screen to create a new technique.
        /// </summary>
        /// <param name="baseTechn">Dictionary of base techniques.</param>
        public TechAddWindow(Dictionary<string, Technique> baseTechn)
        {
            InitializeComponent();
            baseTechniques = baseTechn;
            OK = false;

            name_input.Text = "";
            // The combo lists dictionary keys here, and BaseCombo_Change and AcOK_Click look up
            // the combo text as a key.
            foreach (string bT in baseTechniques.Keys)
                baseComboBox.Items.Add(bT);
            presdose_input.Text = "";
            boost_chkbox.IsChecked = false;
            listed_chkbox.IsChecked = true;
            // Calibration factors start at 1.00, inside the range above 0 and up to 3 that
            // AcOK_Click accepts.
            heart_input.Text = "1.00";
            ipsiL_input.Text = "1.00";
            contrL_input.Text = "1.00";
            contrB_input.Text = "1.00";
        }

        /// <summary>
        /// Open screen with set settings of existing technique to be edited.
        /// </summary>
        /// <param name="techn">Technique whose values are to be set.</param>
        /// <param name="baseTechn">Dictionary of base techniques and their settings.</param>
        public TechAddWindow(Technique techn, Dictionary<string, Technique> baseTechn)
        {
            InitializeComponent();
            baseTechniques = baseTechn;
            technique = techn;
            OK = false;

            //Read current settings            
            name_input.Text = techn.Name;
            string basename = "";
            foreach (Technique t in baseTechniques.Values)
            {
                // Here the combo lists each base technique's Name instead of the dictionary key,
                // so later lookups by combo text work only where the two agree.
                baseComboBox.Items.Add(t.Name);
                if (t.BaseTechnique == techn.BaseTechnique)
                    basename = t.Name;
            }
            // basename ends as the last entry whose BaseTechnique matches the edited one. The
            // boost lookup below indexes the dictionary with it, so the edited technique is
            // expected to match one entry.
            baseComboBox.Text = basename;
            boost_chkbox.IsChecked = technique.Boost;
            if (!baseTechniques[basename].BoostOptional)
                boost_chkbox.IsEnabled = false;
            listed_chkbox.IsChecked = technique.Listed;
            double presdose = 0;
            // The stored ratio is shown as a dose against a reference: 50.4 without boost, 59.9
            // for a boosted SIB base and 66.4 for other boosts. A ratio of 1.1 without boost shows
            // as 55.44; AcOK_Click divides by the same references.
            if (!techn.Boost)
                presdose = 50.4 * techn.PrescribedDoseRatio;
            else  if (techn.BaseTechnique == "SIB")
                presdose = 59.9 * techn.PrescribedDoseRatio;
            else
                presdose = 66.4 * techn.PrescribedDoseRatio;
            // Invariant culture with two decimals always writes a dot separator, which matches the
            // parse in AcOK_Click and the digit-and-dot key filter.
            presdose_input.Text = presdose.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            heart_input.Text = techn.HeartDoseFactor.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            ipsiL_input.Text = techn.IpsiLungDoseFactor.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            contrL_input.Text = techn.ContrLungDoseFactor.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            contrB_input.Text = techn.ContrBreastDoseFactor.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);

            // The listed checkbox stays enabled, since it is the only value AcOK_Click still takes
            // for such a technique.
            if (!techn.Editable)
            {
                name_input.IsEnabled = false;
                presdose_input.IsEnabled = false;
                baseComboBox.IsEnabled = false;
                boost_chkbox.IsEnabled = false;
                heart_input.IsEnabled = false;
                ipsiL_input.IsEnabled = false;
                contrL_input.IsEnabled = false;
                contrB_input.IsEnabled = false;
            }
        }

        /// <summary>
        /// Closes screen without changing anything.
        /// </summary>
        private void AcCancel_Click(object sender, RoutedEventArgs e)
        {
            // technique is left as it was, so after the second constructor it still refers to the
            // object passed in.
            OK = false;
            Close();
        }

        /// <summary>
        /// Read in and check user settings for technique.
        /// </summary>
        private void AcOK_Click(object sender, RoutedEventArgs e)
        {
            //Special case if it is a technique from the database, which is not editable. Only take new value for listed-flag.
            if (this.Technique != null && !this.Technique.Editable && this.Technique.Name != null)
            {
                // Reached only through the second constructor with a non-editable, named
                // technique. The existing object is changed in place, no other field is read, and
                // a null checkbox state counts as listed.
                technique.Listed = listed_chkbox.IsChecked ?? true;
                OK = true;
                Close();
                return;
            }

            //Name and base technique
            if (name_input.Text == "")
            {
                MessageBox.Show("Please provide a name.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string bT = "";
            try
            {
                // The combo text must be a dictionary key; free text or a name that is not a key
                // ends here with a warning.
                bT = baseTechniques[baseComboBox.Text].BaseTechnique;
            }
            catch (KeyNotFoundException)
            {
                MessageBox.Show("Invalid base technique selection.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //Prescribed dose
            double dose; double fH; double fPIL; double fCIL; double fCB;
            try
            {
                // The entered dose becomes a ratio to the same reference as in the edit
                // constructor, chosen by the boost box and the base technique's code. For example,
                // 60.48 without boost gives 1.2.
                dose = Double.Parse(presdose_input.Text, System.Globalization.CultureInfo.InvariantCulture);
                if (boost_chkbox.IsChecked == false)
                    dose /= 50.4;
                else if (bT == "SIB")
                    dose /= 59.9;
                else
                    dose /= 66.4;
                fH = Double.Parse(heart_input.Text, System.Globalization.CultureInfo.InvariantCulture);
                fPIL = Double.Parse(ipsiL_input.Text, System.Globalization.CultureInfo.InvariantCulture);
                fCIL = Double.Parse(contrL_input.Text, System.Globalization.CultureInfo.InvariantCulture);
                fCB = Double.Parse(contrB_input.Text, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (ArgumentNullException)
            {
                // Each parse failure shows the same message and leaves the window open with OK
                // still false.
                MessageBox.Show("Prescribed dose or one of the calibration factors could not be converted into a number.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            catch (FormatException)
            {
                MessageBox.Show("Prescribed dose or one of the calibration factors could not be converted into a number.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Prescribed dose or one of the calibration factors could not be converted into a number.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            catch (OverflowException)
            {
                MessageBox.Show("Prescribed dose or one of the calibration factors could not be converted into a number.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The ratio must lie between 0.2 and 5, so without boost the accepted entered doses
            // run from 10.08 to 252.
            if (dose < 0.2 || dose > 5)
            {
                MessageBox.Show("The prescribed dose differs from the base technique by more than a factor 5.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Each factor must be above 0 and at most 3: exactly 3 passes, 0 does not.
            if (fH <= 0 || fPIL <= 0 || fCIL <= 0 || fCB <= 0 || fH > 3 || fPIL > 3 || fCIL > 3 || fCB > 3)
            {
                MessageBox.Show("The calibration factors need to be between 0 and 3.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //Create technique
            technique = new Technique(name_input.Text, bT, dose, (boost_chkbox.IsChecked ?? false), false, "",
                                      (listed_chkbox.IsChecked ?? true), true, fH, fPIL, fCIL, fCB);
            // The field is replaced by a new object even when an editable technique was passed in,
            // so the caller must read Technique rather than keep its own reference.
            OK = true;
            Close();
        }

        /// <summary>
        /// Checks whether only legal characters have been entered in text fields.
        /// </summary>
        private void TextValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // IsMatch succeeds if any character of the typed text is in the set, so a single
            // keystroke passes only when it is a letter, a digit or one of . , : _ ( ) # /.
            // Setting Handled to true keeps the text out of the box.
            Regex regex = new Regex("[a-zA-Z0-9.,:_()#/]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Checks whether only legal characters have been entered in text fields.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Only digits and dots pass, so minus signs and commas cannot be typed.
            Regex regex = new Regex("[0-9.]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Converts from base technique name to base technique pointer and sets checkbox for boost accordingly.
        /// </summary>
        private void BaseCombo_Change(object sender, EventArgs e)
        {
            try
            {
                // Throws KeyNotFoundException while the combo text is not a key; the empty catch
                // ignores it and leaves the checkbox as it is.
                Technique temp = baseTechniques[baseComboBox.Text];
                if (temp.BoostOptional)
                    boost_chkbox.IsEnabled = true;
                else
                {
                    // When the base has no optional boost, the checkbox is locked to the base's
                    // own Boost value, which decides the reference dose used on OK.
                    boost_chkbox.IsEnabled = false;
                    boost_chkbox.IsChecked = temp.Boost;
                }
            }
            catch (KeyNotFoundException) { }
        }
    }
}
