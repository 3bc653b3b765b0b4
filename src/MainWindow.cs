// Interaction logic for MainWindow.xaml
//******************** general structure: *********************
// (1.) buttonRun_Click()
// (2.) ReadInput()         //check	
// (3.) compoute the relevant data	
// (4.) Showe the UserResultWindow      
//****************************************************
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace PASSOS
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds age, smoking and TNM for the current run. ReadInput overwrites its fields on each
        /// click instead of creating a new Patient.
        /// </summary>
        private Patient pat;
        /// <summary>
        /// Set as the DataContext, so bindings resolve against it. Its UserDoseInput is filled by
        /// ReadInput and passed into every dose and risk calculation.
        /// </summary>
        private UserDataContext udc;

        public MainWindow()
        {
            // With the invariant culture, number parsing and formatting on this thread use '.' as
            // the decimal separator whatever the system locale is.
            CultureInfo ci = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            InitializeComponent();
            pat = new Patient();
            udc = new UserDataContext();
            this.DataContext = udc;
        }

        /// <summary>
        /// Validates the form, builds one shared set of organ doses and baseline risks, and runs
        /// every disease model on them. It then collapses the models into the six groups shown by
        /// UserResultWindow. A failed validation stops the calculation and opens no result window.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // ReadInput shows its own warning for most failures, so nothing more is reported here.
            if (!ReadInput())
            {
                return;
            }
            
            // The same UserDoseInput instance that ReadInput just filled.
            UserDoseInput udinp = udc.UserDoseInput;
            // Every disease model below shares this single organ dose set and baseline risk set,
            // so all results come from the same sampled doses.
            OrganDosesFromFile organDoses = new OrganDosesFromFile(udinp);
            // Baseline risks are built per sample, using the SampleSize the user entered.
            BaselineRisks baselineRisks = new BaselineRisks(pat, udinp.SampleSize);

            Dictionary<string, DiseaseRisk> risks = new Dictionary<string, DiseaseRisk>();    //no need to stor in class since result handled internally         
            //risk for all diseases depending on rt, age and gender

            //you could basically disable each of these if you only want specific organ information
            risks.Add("PASSOShighCVD", new DiseaseRiskPASSOShighCVD(pat, organDoses, baselineRisks));
            // These ProZes models are never shown on their own; they are summed into OtherSolid
            // below. Each name must match a lookup key later, or TryGetValue leaves tempRisk null.
            risks.Add("ProZesSTOMACH", new DiseaseRiskProzesStomach(pat, organDoses, baselineRisks));
            risks.Add("ProZesCOLON", new DiseaseRiskProzesColon(pat, organDoses, baselineRisks));
            risks.Add("ProZesTHYROID", new DiseaseRiskProzesTHYROID(pat, organDoses, baselineRisks));
            risks.Add("ProZesDIG", new DiseaseRiskProzesDIG(pat, organDoses, baselineRisks));
            risks.Add("ProZesURI", new DiseaseRiskProzesURI(pat, organDoses, baselineRisks));
            risks.Add("ProZesGNF1", new DiseaseRiskProzesGNF1(pat, organDoses, baselineRisks));
            risks.Add("ProZesGNF2", new DiseaseRiskProzesGNF2(pat, organDoses, baselineRisks));
            risks.Add("ProZesBCNS", new DiseaseRiskProzesBCNS(pat, organDoses, baselineRisks));
            risks.Add("ProZesREM", new DiseaseRiskProzesREM(pat, organDoses, baselineRisks));

            risks.Add("PASSOSCombinedLungLeft", new DiseaseRiskPASSOSCombinedLungLeft(pat, organDoses, baselineRisks));
            risks.Add("PASSOSCombinedLungRight", new DiseaseRiskPASSOSCombinedLungRight(pat, organDoses, baselineRisks));
            risks.Add("PASSOSCombinedBreast", new DiseaseRiskPASSOSCombinedBreast(pat, organDoses, baselineRisks));
            risks.Add("PASSOSCombinedLeukaemia", new DiseaseRiskPASSOSCombinedLeukaemia(pat, organDoses, baselineRisks));

            //transform the DseaseRisk Dictionary into RiskValue Dictionary      
            Dictionary<string, RiskValues> disRisks = new Dictionary<string, RiskValues>();

            //add the custom data first
            risks.TryGetValue("PASSOShighCVD", out DiseaseRisk tempRisk);
            // The disRisks keys (CVD, Lung_left, Lung_right, Breast_contra, OtherSolid, Leukaemia)
            // are the group names handed to UserResultWindow.
            disRisks.Add("CVD", tempRisk.Risks());

            risks.TryGetValue("PASSOSCombinedLungLeft", out tempRisk);
            disRisks.Add("Lung_left", tempRisk.Risks());

            risks.TryGetValue("PASSOSCombinedLungRight", out tempRisk);
            disRisks.Add("Lung_right", tempRisk.Risks());

            risks.TryGetValue("PASSOSCombinedBreast", out tempRisk);
            disRisks.Add("Breast_contra", tempRisk.Risks());

            //add all other solid cancers

            risks.TryGetValue("ProZesDIG", out tempRisk);
            // The summed matrices take their shape from the ProZesDIG baseline. Every model in the
            // list below is indexed with these bounds, so all must return matrices of that same
            // shape.
            double[,] baseTotal = new double[tempRisk.Risks().Baseline().GetLength(0), tempRisk.Risks().Baseline().GetLength(1)];
            double[,] exceTotal = new double[baseTotal.GetLength(0), baseTotal.GetLength(1)];

            // ProZesDIG both sets the matrix size and is summed like the other eight models.
            string[] odisease = new string[] {"ProZesDIG", "ProZesSTOMACH", "ProZesCOLON", "ProZesREM",
                                              "ProZesGNF1", "ProZesGNF2", "ProZesURI", "ProZesBCNS", "ProZesTHYROID"};

            // The sum is element by element over all nine models. For example, baselines 0.01 and
            // 0.02 at the same [i, j] give 0.03 in baseTotal, and the excess values add the same
            // way in exceTotal.
            foreach (string item in odisease)
            {
                risks.TryGetValue(item, out tempRisk);
                for (int i = 0; i < baseTotal.GetLength(0); i++)
                {
                    for (int j = 0; j < baseTotal.GetLength(1); j++)
                    {
                        baseTotal[i, j] += tempRisk.Risks().Baseline()[i,j];
                        exceTotal[i, j] += tempRisk.Risks().Excess()[i,j];
                    }
                }
            }

            // OtherSolid is a new RiskValues built from the patient's age and the two summed
            // matrices, not a result taken from any one model.
            disRisks.Add("OtherSolid",new RiskValues(pat.Age, baseTotal, exceTotal));
                       
            //add Leukaemias      
            risks.TryGetValue("PASSOSCombinedLeukaemia", out tempRisk);
            disRisks.Add("Leukaemia", tempRisk.Risks());

            // The survival values from the baseline risks go to the result window along with the
            // grouped risks.
            UserResultWindow urw = new UserResultWindow(pat, organDoses, udinp, disRisks, baselineRisks.Survival());
            urw.Show();
        }

        //#######################################################################
        //User interaction / input


        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // The text is accepted if it contains a digit or '-'. Otherwise Handled is set to true
            // and the input is dropped.
            Regex regex = new Regex("[-0-9]"); //allow negative numbers
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Copies the form into pat and udinp and returns false at the first invalid choice. Fields
        /// set before a failure stay written.
        /// </summary>
        Boolean ReadInput()
        {

            UserDoseInput udinp = udc.UserDoseInput;
            int inpInt = -999;
            // If parsing fails, TryParse sets the out value to 0, so the -999 start value never
            // survives. For example, age text "abc" gives Age = 0 and success = false.
            Boolean success = Int32.TryParse(age_input.Text, out inpInt);
            pat.Age = inpInt;

            // The non-short-circuit & makes every TryParse run and every field get assigned, even
            // after an earlier failure.
            success = success & Int32.TryParse(sampleSize_input.Text, out inpInt);
            udinp.SampleSize = inpInt;

            success = success & Int32.TryParse(mhd_input.Text, out inpInt);
            udinp.MHD = inpInt;

            success = success & Int32.TryParse(mbd_input.Text, out inpInt);
            udinp.MBD = inpInt;

            success = success & Int32.TryParse(cld_input.Text, out inpInt);
            udinp.CLD = inpInt;

            success = success & Int32.TryParse(mlw_input.Text, out inpInt);
            udinp.MLW = inpInt;

            if (!success)
            {
                MessageBox.Show("Input in one of the textboxes could not be converted to integer", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Any IsChecked value other than true, including null, counts as right-sided.
            if (left_side_checker.IsChecked == true) { udinp.Left = true; } else { udinp.Left = false; }

            string smInput = "";
            string tmInput = "";
            string qdInput = "";

            // The case labels must equal the combo box's displayed text exactly. Any other text,
            // including an empty selection, takes the default branch and stops the run.
            smInput = smComboBox.Text;

            switch (smInput)
            {
                case "no":
                    pat.Smoking = SmokingHabits.nonsmoker;
                    break;
                case "former":
                    pat.Smoking = SmokingHabits.exsmoker;
                    break;
                case "0-9 cigarettes/day":
                    pat.Smoking = SmokingHabits.less10;
                    break;
                case "10-19 cigarettes/day":
                    pat.Smoking = SmokingHabits.less20;
                    break;
                case "20-29 cigarettes/day":
                    pat.Smoking = SmokingHabits.less30;
                    break;
                case "30+ cigarettes/day":
                    pat.Smoking = SmokingHabits.more30;
                    break;
                default:
                    MessageBox.Show("Invalid Smoking selection:" + smInput, "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
            }

            tmInput = tnmComboBox.Text;

            // A "+" in the displayed TNM text maps to the enum names spelled with "p".
            switch (tmInput)
            {
                case "T1N0M0":
                    pat.TNM = TNMs.T1N0M0;
                    break;
                case "T2N0M0":
                    pat.TNM = TNMs.T2N0M0;
                    break;
                case "T3N0M0":
                    pat.TNM = TNMs.T3N0M0;
                    break;
                case "T4N0M0":
                    pat.TNM = TNMs.T4N0M0;
                    break;
                case "T1N+M0":
                    pat.TNM = TNMs.T1NpM0;
                    break;
                case "T2N+M0":
                    pat.TNM = TNMs.T2NpM0;
                    break;
                case "T3N+M0":
                    pat.TNM = TNMs.T3NpM0;
                    break;
                case "T4N+M0":
                    pat.TNM = TNMs.T4NpM0;
                    break;
                case "TXNXM+":
                    pat.TNM = TNMs.TXNXMp;
                    break;
                default:
                    MessageBox.Show("Invalid TNM selection:" + tmInput, "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
            }

            qdInput = quadrantComboBox.Text;
            switch (qdInput)
            {
                case "central":
                    udinp.Quadrant = Quadrants.Central;
                    break;
                case "upper, inner":
                    udinp.Quadrant = Quadrants.UIQ;
                    break;
                case "lower, inner":
                    udinp.Quadrant = Quadrants.LIQ;
                    break;
                case "upper, outer":
                    udinp.Quadrant = Quadrants.UOQ;
                    break;
                case "lower, outer":
                    udinp.Quadrant = Quadrants.LOQ;
                    break;
                default:
                    MessageBox.Show("Invalid Quadrant selection:" + qdInput, "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
            }

            // Runs only after all fields are set, so the check sees this run's values.
            if (!udinp.CheckConsistency())
            {
                return false;
            }
            // The age limits are inclusive: 20 and 80 are accepted, while 19 and 81 are rejected.
            // An age that parsed fine can still fail here.
            if (pat.Age < 20 | pat.Age > 80)
            {
                MessageBox.Show("Age is " + pat.Age + " but needs to be within 20-80", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        private void TechConf_Click(object sender, RoutedEventArgs e)
        {
            TechConfWindow tcw = new TechConfWindow();
            // ShowDialog blocks until the configuration window closes, so the technique list below
            // is reloaded only after any changes made there.
            tcw.ShowDialog(); //add the code after this to "wait" until tcw closes - means blocks main window  ->TechConfWindow if this window action is changed can just swap out ShowDialog with Show

            // Clearing and refilling the list keeps the same collection object, so anything bound
            // to it sees the new items.
            udc.TechniqueOC.Clear();
            foreach (Technique tec in UserDataContext.ReadInTechniques(false))
            {
                udc.TechniqueOC.Add(tec);
            }

            // Selects the first reloaded technique, so the earlier choice is not kept. The
            // reloaded list must hold at least one entry.
            udc.UserDoseInput.Technique = udc.TechniqueOC[0];
        }

        private void AnatomyHelp_Click(object sender, RoutedEventArgs e)
        {
            AnatomyHelpWindow ahw = new AnatomyHelpWindow();
            ahw.Show();
        }

        private void TB_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // "#FF808080" is the string form of Colors.Gray, which marks a filled-in default. On
            // focus the default is cleared and the text turned black, so typed values are told
            // apart from defaults.
            if (tb.Foreground.ToString() == "#FF808080")
            {
                tb.Text = "";
                tb.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
        }

        private void Age_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box gets back the gray default 60. ReadInput parses the text whatever its
            // color, so an untouched default is used as a real input.
            if (age_input.Text.Trim() == "")
            {
                age_input.Text = "60";
                age_input.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
        }

        private void MHD_LostFocus(object sender, RoutedEventArgs e)
        {
            // The box is reset when it is empty or still gray, so a side change also updates an
            // untouched default: 10 for left, -20 for right. Black, user-typed text is kept. The
            // cast assumes the foreground is a SolidColorBrush.
            if (mhd_input.Text.Trim() == "" || (((System.Windows.Media.SolidColorBrush)mhd_input.Foreground).Color.Equals(System.Windows.Media.Colors.Gray)))
            {
                if (left_side_checker.IsChecked == true)
                {
                    mhd_input.Text = "10";
                }
                else
                {
                    mhd_input.Text = "-20";
                }
                mhd_input.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
        }


        private void CLD_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box gets back the gray default 20.
            if (cld_input.Text.Trim() == "")
            {
                cld_input.Text = "20";
                cld_input.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
        }

        private void MBD_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box gets back the gray default 20.
            if (mbd_input.Text.Trim() == "")
            {
                mbd_input.Text = "20";
                mbd_input.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
        }

        private void MLW_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same rule as MHD: an empty or gray box takes the side-dependent default, 80 for left
            // and 90 for right, while typed values are kept.
            if (mlw_input.Text.Trim() == "" || (((System.Windows.Media.SolidColorBrush)mlw_input.Foreground).Color.Equals(System.Windows.Media.Colors.Gray)))
            {
                if (left_side_checker.IsChecked == true)
                {
                    mlw_input.Text = "80";
                }
                else
                {
                    mlw_input.Text = "90";
                }
                mlw_input.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
        }

        private void Left_CheckChange(object sender, RoutedEventArgs e)
        {
            // The null check guards against the event firing before the text box fields are
            // assigned, as can happen while InitializeComponent is running. After that, switching
            // sides refreshes only the default-valued MHD and MLW boxes.
            if (mhd_input != null && mlw_input != null)
            {
                MHD_LostFocus(sender, e);
                MLW_LostFocus(sender, e);
            }
        }

    }

}
