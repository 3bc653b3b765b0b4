using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MathNet.Numerics.Statistics;

namespace PASSOS
{
    // Interaction logic for UserResultWindow.xaml
    // This Windows loads, if the calculation button is pressed, to analyse the data
    // without having to navigate through the different GUI panels.
    // It presents the results in easily presentable form of the LAR, YLL and the organ doses
    public partial class UserResultWindow : Window
    {
        // The constructor gets (among others) the doses, the dose uncertainties and statistics and the
        // risk data and the survival data. It sorts the input action, so anyone who uses this
        // constructor does not need to take care of the way it manipulated
        public UserResultWindow(Patient pat, OrganDoses od, UserDoseInput udinp, Dictionary<string,RiskValues> rvd,
            double[,] survival)
        {
            // InitializeComponent must run first, because the named TextBlocks and result_grid are
            // null before it.
            InitializeComponent();

            // This data represents the anamnestic data of the patient
            // I decided to show them on top of the window to show upfront
            // what the analysis is based on
            string smok = "unknown smoking";
            // Any SmokingHabits value not listed keeps "unknown smoking".
            switch (pat.Smoking)
            {
                    case SmokingHabits.nonsmoker:
                    smok = "non-smoker";
                    break;
                    case SmokingHabits.exsmoker:
                    smok = "former smoker";
                    break;
                    case SmokingHabits.less10:
                    smok = "smoker, 0-9 cigarettes/day";
                    break;
                    case SmokingHabits.less20:
                    smok = "smoker, 10-19 cigarettes/day";
                    break;
                    case SmokingHabits.less30:
                    smok = "smoker, 20-29 cigarettes/day";
                    break;
                    case SmokingHabits.more30:
                    smok = "smoker, 30+ cigarettes/day";
                    break;
            }
            this.pat_output.Text = "Patient: " + pat.Age + " years, " + smok;

            // The same applies to the technique
            string techinf = "no boost";
            if (udinp.Boost)
            {
                techinf = "with boost";
            }
            this.tech_output.Text = "Technique: " + udinp.Technique.Name + ", " + techinf;

            // including the sample number
            this.sampleno_output.Text = udinp.SampleSize + " samples";

            // and finally the tumour side and position and TNM
            string side = "left-sided";
            if (!udinp.Left)
            {
                side = "right-sided";
            }
            string add_words = "";
            // The quadrant is only printed when a boost is given.
            if (udinp.Boost)
            {
                switch (udinp.Quadrant)
                {
                    case Quadrants.Central:
                        add_words = "central";
                        break;
                    case Quadrants.LIQ:
                        add_words = "lower, inner quadrant";
                        break;
                    case Quadrants.LOQ:
                        add_words = "lower, outer quadrant";
                        break;
                    case Quadrants.UIQ:
                        add_words = "upper, inner quadrant";
                        break;
                    case Quadrants.UOQ:
                        add_words = "upper, outer quadrant";
                        break;
                }
                add_words = ", " + add_words;
            }
            this.tumour_output.Text = "Tumour: " + pat.TNM + ", " + side + add_words;
            this.anatomy_output.Text = "Anatomy: MHD= " + udinp.MHD + "mm, MBD= " + udinp.MBD
                + "mm, CLD=" + udinp.CLD + "mm, MLW= " + udinp.MLW + "mm";
            // The benefit note appears for every TNM value other than None, T2N0M0, T3N0M0 and
            // T4N0M0.
            if (pat.TNM != TNMs.None &&
                pat.TNM != TNMs.T2N0M0 &&
                pat.TNM != TNMs.T3N0M0 &&
                pat.TNM != TNMs.T4N0M0)
            {
                this.benefit_output.Text = "In women with pN+ disease, radiotherapy reduced the 10-year risk of recurrence by 21.2%\n" +
                    "and the 15-year risk of breast cancer death by 8.5%. [EBCTCG, Lancet 2011; 378: 1707–16]";
            }


            // Before calculating and assinging the LAR(55+x) and the YLL: Add the
            // mean doses in a final step, not interfering with the calculation in between
            TextBlock[] res_doses = new TextBlock[4];
            // Rows follow the order heart, ipsilateral lung, contralateral lung, contralateral
            // breast. For a right-sided patient the lungs swap, so row 2 always shows the treated
            // side.
            Organs[] list_org = { Organs.Heart, Organs.Lung_left, Organs.Lung_right, Organs.Breast_contra };
            if (!udinp.Left)
                list_org = new Organs[] { Organs.Heart, Organs.Lung_right, Organs.Lung_left, Organs.Breast_contra };

            for (int index = 0; index < list_org.Length; index++)
            {
                // Means gives one mean dose per sample, shown as median (lower quartile; upper
                // quartile) across samples with two decimals in the current culture.
                double[] data = od.Means(list_org[index]);
                res_doses[index] = new TextBlock();

                // getting the data into the result page
                result_grid.Children.Add(res_doses[index]);
                res_doses[index].Text = data.Median().ToString("F2") + " (" + data.LowerQuartile().ToString("F2") + "; " + data.UpperQuartile().ToString("F2") + ")";
                Grid.SetColumn(res_doses[index], 1);
                // Doses go into column 1, rows 1 to 4. This code leaves row 0 empty.
                Grid.SetRow(res_doses[index], 1 + index);
            }


            // Calculating the YLL and the LAR for these organs, where estimates
            // of them are available, the exact way to calculate the YLL and the LAR
            // can be seen from the code here - I decided to leave it to the user how he
            // wants to implement that. Here I give him only the fundamental ways I
            // calculated them
            TextBlock[] res_LAR = new TextBlock[6];
            TextBlock[] res_LAR_eighty = new TextBlock[6];
            TextBlock[] res_YLL = new TextBlock[6];

            // The name of the organs
            string[] organs = { "CVD", "Lung_left", "Lung_right", "Breast_contra", "OtherSolid", "Leukaemia" };
            // Left and right switch left and right for lungs
            if (!udinp.Left)
                organs = new string[] { "CVD", "Lung_right", "Lung_left", "Breast_contra", "OtherSolid", "Leukaemia" };

            // iterating for each organfor which a risk value is available
            // note here same loop for LAR and YLL - can be condensed into one
            for (int index = 0; index < organs.Length; index++)
            {
                // organs holds the keys of the risk dictionary. Index i lands in row 1 + i, so CVD
                // sits in the heart row and the lungs follow the same side swap as the dose rows.
                string organ = organs[index];
                RiskValues rv;
                rvd.TryGetValue(organ, out rv);

                // A missing key leaves rv null and the whole row of risk cells empty.
                if (rv != null)
                {
                    // First calculation the LAR(55+x) for patients left alive, via the survival
                    // data - I am well aware of the fact that This result page is nothing but
                    // mixing events. However this aims for the complete lack of knowledge.
                    res_LAR[index] = new TextBlock();

                    // Fetching the age-dependent individual RR array - I made the main method
                    // return it in the complimentary 1 - RR form
                    double[] temp = rv.LAR(survival, pat.Age + 15);

                    // Printing the results out as pecentage number with 2 Digits precision
                    result_grid.Children.Add(res_LAR[index]);
                    // The horizon passed to LAR is age + 15. Fractions are shown as percentages,
                    // so a median of 0.0123 prints as 1.23.
                    res_LAR[index].Text = (temp.Median() * 100).ToString("F2") + " ("
                        + (temp.LowerQuartile() * 100).ToString("F2") + "; " + (temp.UpperQuartile() * 100).ToString("F2") + ")";
                    Grid.SetColumn(res_LAR[index], 3);
                    Grid.SetRow(res_LAR[index], 1 + index);

                    // calculating the relevant LAR, but for 80 years, if the patient is not older than 70
                    res_LAR_eighty[index] = new TextBlock();

                    // Fetching the age-dependent individual RR array - I made the main method
                    // return it in the complimentary 1 - RR form - only if the patient is not older
                    // than 70, else there is no mean value computed
                    double[] temp2;

                    result_grid.Children.Add(res_LAR_eighty[index]);

                    // A patient aged exactly 70 still gets the value up to age 80. Above 70 the
                    // cell shows "Not Available".
                    if (pat.Age <= 70)
                    {
                        temp2 = rv.LAR(survival, 80);
                        res_LAR_eighty[index].Text = (temp2.Median() * 100).ToString("F2") + " ("
                            + (temp2.LowerQuartile() * 100).ToString("F2") + "; " + (temp2.UpperQuartile() * 100).ToString("F2") + ")";
                    }

                    // if the patient is older than 70, the message Not Available is shown on the window
                    else
                    {
                        res_LAR_eighty[index].Text = "Not Available";
                    }

                    // Printing the results out as pecentage number with 2 Digits precision
                    Grid.SetColumn(res_LAR_eighty[index], 4);
                    Grid.SetRow(res_LAR_eighty[index], 1 + index);

                    // Calculating the YLL

                    res_YLL[index] = new TextBlock();

                    // Fetching the individual YLL array
                    temp = rv.YLL(survival);

                    // displaying the relevant data in the window
                    result_grid.Children.Add(res_YLL[index]);
                    // temp now holds the YLL samples, printed unscaled with two decimals.
                    res_YLL[index].Text = temp.Median().ToString("F2") + " (" + temp.LowerQuartile().ToString("F2") + "; " + temp.UpperQuartile().ToString("F2") + ")";
                    Grid.SetColumn(res_YLL[index], 5);
                    Grid.SetRow(res_YLL[index], 1 + index);
                }
            }
        }
    }
}
