/*
 * Defines a single-code group on red bone marrow dose with three parameter distributions and a
 * simpler per-sample model. The constructor fills cumweights, means and covms index by index and
 * calls GenerateRisks last. RiskModelBaseExcess gives each sample a log-linear baseline in
 * attained age and picks the excess form from modelNo. The forms are a relative risk that changes
 * exponentially with years since exposure, a constant relative risk, or relative risks that step
 * at 10 and 40 years.
 */
using System;
using System.Collections.Generic;

namespace PASSOS
{
    /// <summary>
    /// Grouping of HEM4 risk models (ICD:[C92.1]).
    /// </summary>
    public class DiseaseRiskProzesHEM4 : DiseaseRiskProzesLeukaemia
    {
        /// <summary>
        /// Sets the organs and attributed ICDs of HEM4 group
        /// </summary>
        public DiseaseRiskProzesHEM4(Patient pat, OrganDoses od, BaselineRisks br) :
            base(pat, od, br, new[] { Organs.RBM },
                 new[] { "C92.1" })
        {
            // Cumulative weights 0.3333, 0.6666 and 1.0 split the samples about evenly over the
            // three components.
            cumweights = new List<double>();
            means = new List<double[]>();
            covms = new List<double[,]>();

            //STRUCTURAL API
            cumweights.Add(0.3333);
            // Five parameters. Model 0 reads beta rows 0, 2, 3 and 4.
            means.Add(new double[] { -1.75456, 0.510151, 2.584917, 74.22762, -0.1075211 });
            covms.Add(new double[,] { {0.033167788, 0.016202672, 0.021599711, -1.1822044, -0.001133753},
                                      {0.016202672, 0.088783265, 0.043856604, 2.9076459, -0.001355084},
                                      {0.021599711, 0.043856604, 0.33442682, 3.4616424, -0.001166301},
                                      {-1.182204447, 2.907645939, 3.461642386, 1019.0179952, -0.625039268},
                                      {-0.001133753, -0.001355084, -0.001166301, -0.6250393, 0.000704081}});

            //STOCHASTIC API
            cumweights.Add(0.6666);
            // Four parameters. Model 1 reads rows 0, 2 and 3.
            means.Add(new double[] { -1.914966, -0.03019447, 1.948375, 8.221554 });
            covms.Add(new double[,] { {0.03832757, 0.021345198, 0.02881382, -0.321628606}, {0.0213452, 0.079285052, 0.03186127, 0.009075616}, {0.02881382, 0.031861269, 0.31346976, 0.030680309}, {-0.32162861, 0.009075616, 0.03068031, 5.941472603} });

            //CHILD API
            cumweights.Add(1.0000);
            // Six parameters; model 2 reads rows 0, 2 and 3 to 5. The last diagonal entry of its
            // covariance is 100.
            means.Add(new double[] { -1.7555461, 0.4784596, 2.5214732, 3.7063421, 1.7330702, -16.6660401 });
            covms.Add(new double[,] { {0.03237741, 0.016189067, 0.02206474, -0.02393545, -0.038941996, -0.04279991},
                                      {0.01618907, 0.086389887, 0.04135625, 0.02772166, 0.006400091, -0.01680539},
                                      {0.02206474, 0.041356248, 0.32916565, 0.03424054, 0.017779479, -0.02921311},
                                      {-0.02393545, 0.027721656, 0.03424054, 0.09852586, 0.045893619, 0.03375781},
                                      {-0.038942, 0.006400091, 0.01777948, 0.04589362, 0.157232606, 0.05279201},
                                      {-0.04279991, -0.016805388, -0.02921311, 0.03375781, 0.052792012, 1e2}});

            GenerateRisks();
        }

        /// <summary>
        /// Returns probabilities of baseline incidences and excess cases (uncertainty wise)
        /// </summary>
        protected override void RiskModelBaseExcess(int[] modelNo, double[,] beta, Organs org,
                                           out double[,] modelBase, out double[,] modelExcess)
        {
            modelBase = new double[baseline.GetLength(0), baseline.GetLength(1)];
            modelExcess = new double[baseline.GetLength(0), baseline.GetLength(1)];
            double pA = patient.Age;
            // One mean dose per uncertainty sample, indexed by r below, so it needs at least as
            // many entries as baseline has columns.
            double[] DE = organDoses.Means(org);

            //LOOP OVER UNCERTAINTY DISTRIBUTIONS
            for (int r = 0; r < modelBase.GetLength(1); r++)
            {
                //LOOP OVER AGES (INCIDENCE)
                for (int m = 0; m < modelBase.GetLength(0); m++)
                {
                    //COMPUTE ATTAINED AGE
                    double aI = pA + m;
                    // Attained age is held between 5 and 56 years after the patient's age.
                    if (aI - pA > 56)
                        aI = pA + 56;
                    else if (aI - pA < 5)
                        aI = pA + 5;
                    double lnaI = Math.Log(aI / 70.0);
                    // The baseline uses only rows 0 and 2, so at attained age 70 it is
                    // exp(beta[0]) before scaling. Model 0 below scales the relative excess by
                    // exp(beta[4]*m), using unclamped years since exposure rather than attained
                    // age; model 1 keeps it constant.
                    modelBase[m, r] = Math.Exp(beta[0, r] + beta[2, r] * lnaI); //Incidence rates

                    //ASSOCIATED EXCESS CASE RATES
                    if (modelNo[r] == 0)
                        modelExcess[m, r] = modelBase[m, r] * beta[3, r] * DE[r] * Math.Exp(beta[4, r] * m);
                    else if (modelNo[r] == 1)
                        modelExcess[m, r] = modelBase[m, r] * beta[3, r] * DE[r];
                    else
                    {
                        // Model 2 steps the slope by years since exposure using exponentiated rows
                        // 3, 4 and 5. For example, m = 5 uses exp(beta[3]), m = 25 uses
                        // exp(beta[4]) and m = 60 uses exp(beta[5]). For m = 0 or m of 110 or
                        // more, temp stays 0 and there is no excess.
                        double temp = 0;
                        if (0 < m && m <= 10)
                            temp = Math.Exp(beta[3, r]) * DE[r];
                        else if (10 < m && m <= 40)
                            temp = Math.Exp(beta[4, r]) * DE[r];
                        else if (40 < m && m < 110)
                            temp = Math.Exp(beta[5, r]) * DE[r];
                        modelExcess[m, r] = modelBase[m, r] * temp;
                    }
                    // Baseline and excess are scaled together by 1e-4.
                    modelBase[m, r] *= 0.0001; //Per 10000 person years
                    modelExcess[m, r] *= 0.0001; //Per 10000 person years
                }
            }
        }
    }
}
