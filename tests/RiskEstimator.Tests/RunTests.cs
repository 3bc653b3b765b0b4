using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PASSOS;
using Xunit;

namespace RiskEstimator.Tests
{
    /// <summary>
    /// The Run button's job and the dose and baseline rules it rests on, on the tables under data.
    /// </summary>
    [Collection("Techniques file")]
    public class RunTests
    {
        public RunTests()
        {
            // The main window reads every table in invariant culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Reads only listed techniques; Single fails the test unless exactly one is named SIB.
        /// </summary>
        private static Technique Sib()
        {
            return UserDataContext.ReadInTechniques(false).Single(t => t.Name == "SIB");
        }

        private static UserDoseInput Input(Technique technique, bool left, int sampleSize)
        {
            // The main window's defaults for the side.
            return new UserDoseInput
            {
                SampleSize = sampleSize, MHD = left ? 10 : -20, CLD = 20, MBD = 20, MLW = left ? 80 : 90,
                Left = left, Boost = true, Quadrant = Quadrants.Central, Technique = technique
            };
        }

        /// <summary>
        /// Average over samples of each sample's mean dose.
        /// </summary>
        private static double AverageMean(OrganDoses od, Organs org)
        {
            return od.Means(org).Average();
        }

        [Fact]
        public void RunGivesFiniteDosesRisksAndYearsOfLifeLost()
        {
            Patient pat = new Patient { Age = 50, Smoking = SmokingHabits.nonsmoker, TNM = TNMs.T1NpM0 };
            UserDoseInput udinp = Input(Sib(), true, 100);

            // Joined as MainWindow.Btn_Click joins them.
            OrganDosesFromFile od = new OrganDosesFromFile(udinp);
            // The baselines take the same sample count as the doses, so the arrays line up column
            // by column.
            BaselineRisks br = new BaselineRisks(pat, udinp.SampleSize);
            Dictionary<string, DiseaseRisk> risks = new Dictionary<string, DiseaseRisk>
            {
                { "PASSOShighCVD", new DiseaseRiskPASSOShighCVD(pat, od, br) },
                { "ProZesSTOMACH", new DiseaseRiskProzesStomach(pat, od, br) },
                { "ProZesCOLON", new DiseaseRiskProzesColon(pat, od, br) },
                { "ProZesTHYROID", new DiseaseRiskProzesTHYROID(pat, od, br) },
                { "ProZesDIG", new DiseaseRiskProzesDIG(pat, od, br) },
                { "ProZesURI", new DiseaseRiskProzesURI(pat, od, br) },
                { "ProZesGNF1", new DiseaseRiskProzesGNF1(pat, od, br) },
                { "ProZesGNF2", new DiseaseRiskProzesGNF2(pat, od, br) },
                { "ProZesBCNS", new DiseaseRiskProzesBCNS(pat, od, br) },
                { "ProZesREM", new DiseaseRiskProzesREM(pat, od, br) },
                { "PASSOSCombinedLungLeft", new DiseaseRiskPASSOSCombinedLungLeft(pat, od, br) },
                { "PASSOSCombinedLungRight", new DiseaseRiskPASSOSCombinedLungRight(pat, od, br) },
                { "PASSOSCombinedBreast", new DiseaseRiskPASSOSCombinedBreast(pat, od, br) },
                { "PASSOSCombinedLeukaemia", new DiseaseRiskPASSOSCombinedLeukaemia(pat, od, br) },
            };
            Dictionary<string, RiskValues> disRisks = new Dictionary<string, RiskValues>
            {
                { "CVD", risks["PASSOShighCVD"].Risks() },
                { "Lung_left", risks["PASSOSCombinedLungLeft"].Risks() },
                { "Lung_right", risks["PASSOSCombinedLungRight"].Risks() },
                { "Breast_contra", risks["PASSOSCombinedBreast"].Risks() },
                { "Leukaemia", risks["PASSOSCombinedLeukaemia"].Risks() },
            };
            // One row per year from the patient's age up to 100, which is 50 rows here.
            double[,] baseTotal = new double[100 - pat.Age, udinp.SampleSize];
            double[,] exceTotal = new double[100 - pat.Age, udinp.SampleSize];
            // These nine risks are summed into one "OtherSolid" row, cell by cell.
            foreach (string item in new[] { "ProZesDIG", "ProZesSTOMACH", "ProZesCOLON", "ProZesREM",
                                            "ProZesGNF1", "ProZesGNF2", "ProZesURI", "ProZesBCNS", "ProZesTHYROID" })
            {
                RiskValues rv = risks[item].Risks();
                for (int i = 0; i < baseTotal.GetLength(0); i++)
                {
                    for (int j = 0; j < baseTotal.GetLength(1); j++)
                    {
                        baseTotal[i, j] += rv.Baseline()[i, j];
                        exceTotal[i, j] += rv.Excess()[i, j];
                    }
                }
            }
            disRisks.Add("OtherSolid", new RiskValues(pat.Age, baseTotal, exceTotal));

            // Every row that UserResultWindow shows.
            double[,] survival = br.Survival();
            foreach (Organs org in new[] { Organs.Heart, Organs.Lung_left, Organs.Lung_right, Organs.Breast_contra })
            {
                Assert.All(od.Means(org), d => Assert.True(double.IsFinite(d), org + " dose"));
            }
            foreach (KeyValuePair<string, RiskValues> rv in disRisks)
            {
                // Age + 15 is 65 and 80 is below 100, so both end ages lie within the rows and LAR
                // does not throw.
                IEnumerable<double> shown = rv.Value.LAR(survival, pat.Age + 15)
                    .Concat(rv.Value.LAR(survival, 80)).Concat(rv.Value.YLL(survival));
                Assert.All(shown, v => Assert.True(double.IsFinite(v), rv.Key + " LAR or YLL"));
            }
            // A left-sided plan must give some excess heart and left lung risk.
            Assert.True(disRisks["CVD"].LAR(survival, 80).Average() > 0);
            Assert.True(disRisks["Lung_left"].LAR(survival, 80).Average() > 0);
        }

        [Fact]
        public void RightSideTakesTheEstimatedDosesWithALowerHeartDose()
        {
            OrganDoses left = new OrganDosesFromFile(Input(Sib(), true, 100));
            OrganDoses right = new OrganDosesFromFile(Input(Sib(), false, 100));

            // The personalized table holds the left side only; the estimated doses are one bin.
            Assert.Equal(101, left.Length(Organs.Heart));
            foreach (Organs org in new[] { Organs.Heart, Organs.Lung_left, Organs.Lung_right, Organs.Breast_contra })
            {
                Assert.Equal(1, right.Length(org));
            }
            // The 0.7 bound checks the lower right-side heart dose, with room for sampling noise.
            Assert.True(AverageMean(right, Organs.Heart) < 0.7 * AverageMean(left, Organs.Heart));
        }

        [Fact]
        public void UserTechniqueFactorsAndDoseRatioRaiseTheDoses()
        {
            // 2000 samples keep the averages steady enough for the ratio bounds below.
            OrganDoses sib = new OrganDosesFromFile(Input(Sib(), true, 2000));
            // Only the heart factor, 2, differs from SIB in the first technique; only the
            // prescribed dose ratio, 1.2, in the second.
            Technique heartTwice = new Technique("SIB heart", "SIB", 1, true, false, "", true, true, 2, 1, 1, 1);
            Technique higherDose = new Technique("SIB 1.2", "SIB", 1.2, true, false, "", true, true, 1, 1, 1, 1);

            OrganDoses heart = new OrganDosesFromFile(Input(heartTwice, true, 2000));
            // 1.5 rather than 2 leaves room for sampling noise.
            Assert.True(AverageMean(heart, Organs.Heart) > 1.5 * AverageMean(sib, Organs.Heart));
            // The heart factor must leave the lung dose unchanged.
            Assert.InRange(AverageMean(heart, Organs.Lung_left) / AverageMean(sib, Organs.Lung_left), 0.95, 1.05);

            // One organ from each of the three readers of whole tables.
            OrganDoses dose = new OrganDosesFromFile(Input(higherDose, true, 2000));
            // These organs take no per-organ factor, so only the 1.2 dose ratio can raise them.
            foreach (Organs org in new[] { Organs.Thyroid, Organs.RBM, Organs.Stomach })
            {
                Assert.True(AverageMean(dose, org) > 1.1 * AverageMean(sib, org), org.ToString());
            }
        }

        [Fact]
        public void FirstYearBaselineTakesBothNeighbouringAgeGroups()
        {
            // Age 51 lies between the midpoints 47.5 and 52.5, so both feed it, from either start.
            BaselineRisks from50 = new BaselineRisks(new Patient { Age = 50, TNM = TNMs.T1N0M0 }, 200);
            BaselineRisks from51 = new BaselineRisks(new Patient { Age = 51, TNM = TNMs.T1N0M0 }, 200);

            // Row 1 from age 50 and row 0 from age 51 are both the year at age 51; each is summed
            // over diseases after averaging over samples.
            double at51From50 = from50.Diseases().Sum(code => Enumerable.Range(0, 200).Average(k => from50.Baseline(code)[1, k]));
            double at51From51 = from51.Diseases().Sum(code => Enumerable.Range(0, 200).Average(k => from51.Baseline(code)[0, k]));
            Assert.InRange(at51From51 / at51From50, 0.95, 1.05);
        }

        [Fact]
        public void HeavySmokerHasAHigherLungBaselineThanANonSmoker()
        {
            // Smoking is left at its default here.
            BaselineRisks non = new BaselineRisks(new Patient { Age = 50, TNM = TNMs.T1N0M0 }, 100);
            BaselineRisks heavy = new BaselineRisks(new Patient { Age = 50, Smoking = SmokingHabits.more30, TNM = TNMs.T1N0M0 }, 100);

            foreach (string code in new[] { "C33", "C34" })
            {
                // The baseline for these lung codes must be more than three times higher for a
                // heavy smoker, summed over all years and samples.
                Assert.True(heavy.Baseline(code).Cast<double>().Sum() > 3 * non.Baseline(code).Cast<double>().Sum(), code);
            }
        }
    }
}
