/*
 * Defines a risk model group whose six ICD groups are all tied to red bone marrow dose, loads four
 * parameter distributions into the shared lists and then lets GenerateRisks work from them. Each
 * distribution is one entry in cumweights, means and covms at the same index, so the three lists
 * must grow in step. RiskModelBaseExcess turns one column of sampled parameters into yearly
 * baseline and excess probabilities. For that column it picks a dose response and an age curve
 * from modelNo, averages the dose effect over dose quantiles and scales both results by 1e-4.
 */
using System;
using System.Collections.Generic;

namespace PASSOS
{
    /// <summary>
    /// Grouping of HEM3 risk models (ICD:[C92.0,C92.2-9,C93,C94,C95,C96]).
    /// </summary>
    public class DiseaseRiskProzesHEM3 : DiseaseRiskProzesLeukaemia
    {
        /// <summary>
        /// Sets the organs and attributed ICDs of HEM3 group.
        /// </summary>
        public DiseaseRiskProzesHEM3(Patient pat, OrganDoses od, BaselineRisks br) :
            base(pat, od, br, new[] { Organs.RBM, Organs.RBM, Organs.RBM, Organs.RBM, Organs.RBM, Organs.RBM },
                 new[] { "C92.0", "C92.2-9", "C93", "C94", "C95", "C96" })
        {
            // The lists are replaced rather than appended to, so this group holds exactly the four
            // components added below. cumweights rises 0.343, 0.402, 0.907, 1.0, which gives
            // component shares of about 0.343, 0.059, 0.504 and 0.093.
            cumweights = new List<double>();
            means = new List<double[]>();
            covms = new List<double[,]>();

            //A3 CLL FOR EC-BEIR2
            cumweights.Add(3.4342619E-01);
            // Eleven parameters with an 11 by 11 covariance below. The model 0 branch of
            // RiskModelBaseExcess reads beta rows up to 10, which fits this length.
            means.Add(new double[] { 2.129658E-01, -7.564856E-01, 4.234548E+00, 3.920488E+00, 1.028946E+00,
                                     1.680021E+00, 1.797039E-01, 2.511482E+00, 1.375270E+00, 7.979308E-01, 4.242939E+00 });
            covms.Add(new double[,] {{ 0.0183073061, 0.0008424138, 0.031276409, 0.004404469, 0.001906714, 0.001110315, 0.001488614, -0.002709022, -0.0003949526, -0.007359408, -0.003340549},
                                     {0.0008424138, 0.0210191451, 0.003414226, 0.01439312, 0.001911649, -0.001473561, 0.0007428709, 0.004194422, 0.0034051966, -0.0144422, 0.008148877},
                                     {0.0312764088, 0.0034142264, 0.641207331, 0.121414655, 0.481762894, 0.041917452, 0.0270609977, -0.048574901, -0.0261204747, 0.023774009, -0.04736074},
                                     {0.0044044695, 0.0143931205, 0.121414655, 0.549032922, 0.052018965, 0.294231649, 0.020365058, -0.096571863, -0.051071379, 0.06694374, -0.109212432},
                                     {0.0019067137, 0.0019116488, 0.481762894, 0.052018965, 0.629564494, 0.0177959, 0.0122765859, -0.008402539, -0.0073117019, 0.006483376, -0.002528287},
                                     {0.0011103146, -0.0014735611, 0.041917452, 0.294231649, 0.0177959, 0.222875701, 0.0069035187, -0.040983307, -0.0240099573, 0.032189395, -0.044780904},
                                     {0.001488614, 0.0007428709, 0.027060998, 0.020365058, 0.012276586, 0.006903519, 0.0048113509, -0.001513729, -0.0009396299, 0.002840426, -0.00241963},
                                     {-0.0027090222, 0.0041944217, -0.048574901, -0.096571863, -0.008402539, -0.040983307, -0.0015137289, 0.729705585, 0.3767686079, -0.013335367, 0.542591099},
                                     {-0.0003949526, 0.0034051966, -0.026120475, -0.051071379, -0.007311702, -0.024009957, -0.0009396299, 0.376768608, 0.2264858763, -0.022208187, 0.224798901},
                                     {-0.0073594079, -0.0144422003, 0.023774009, 0.06694374, 0.006483376, 0.032189395, 0.0028404261, -0.013335367, -0.0222081873, 0.205578343, -0.138630871},
                                     {-0.0033405489, 0.008148877, -0.04736074, -0.109212432, -0.002528287, -0.044780904, -0.0024196304, 0.542591099, 0.2247989006, -0.138630871, 1.49107075 }});

            //MYELODYSPLASTIC SYNDROMES (MDS) FOR EC-BEIR2
            cumweights.Add(4.0239285E-01);
            // Seven parameters with a 7 by 7 covariance. The model 1 branch reads beta rows up to
            // 6.
            means.Add(new double[] { 7.744784E-03, -6.680851E-01, 3.760836E+00, 1.561444E+00, 1.283480E-01, 1.331940E+00, 7.615139E+00 });
            covms.Add(new double[,]{ {0.017074574, 0.004924554, 0.018071381, 0.00527394, 0.0013489452, -0.04015799, -0.0611010372},
                                     {0.004924554, 0.015966123, 0.010782407, 0.002619635, 0.0010052704, -0.042212744, -0.0460376811},
                                     {0.018071381, 0.010782407, 0.209446549, 0.106832958, 0.0151693365, 0.002317994, 0.037069376},
                                     {0.00527394, 0.002619635, 0.106832958, 0.075246811, 0.0051794568, 0.001175672, 0.0197726671},
                                     {0.001348945, 0.00100527, 0.015169336, 0.005179457, 0.0034529076, 0.001198592, -0.0009371729},
                                     {-0.04015799, -0.042212744, 0.002317994, 0.001175672, 0.0011985919, 0.835737529, -0.270803836},
                                     {-0.061101037, -0.046037681, 0.037069376, 0.019772667, -0.0009371729, -0.270803836, 3.5613473648}});

            //B. A3 CLL FOR CICR6
            cumweights.Add(9.0659245E-01);
            // Ten parameters with a 10 by 10 covariance. The model 2 branch reads beta rows up to
            // 9.
            means.Add(new double[] { 2.246820E-01, -7.208575E-01, 4.193140E+00, 3.787624E+00, 1.048112E+00, 1.607713E+00, 1.764138E-01,
                                     2.721048E+00, 1.482390E+00, 1.232896E+00});
            covms.Add(new double[,]{ {0.0176254434312, 0.00040379041, 0.0315435501963, 0.0060520647826, 0.0031815840458, 0.0019366625171, 0.0015250348828, -0.0036897412266, -0.0011782859628, -0.0028582078385},
                                     {0.00040379041, 0.0190394137334, 0.0048676196566, 0.0202336075508, 0.0021695344286, 0.0017579115785, 0.0008825719376, -0.0007451549151, 0.0003200241335, -0.0026452093588},
                                     {0.0315435501963, 0.0048676196566, 0.6086379774031, 0.1038045377674, 0.4563901911648, 0.034601288602, 0.025338189015, -0.0250581924863, -0.0138781910121, 0.000828445205},
                                     {0.0060520647826, 0.0202336075508, 0.1038045377674, 0.4873557515179, 0.0472379252407, 0.2660903504058, 0.018361883824, -0.0494731474627, -0.0253024275092, 0.0032228082817},
                                     {0.0031815840458, 0.0021695344286, 0.4563901911648, 0.0472379252407, 0.5777695629149, 0.015900254619, 0.011604749704, -0.00716752425, -0.0063921677018, 0.0024249768048},
                                     {0.0019366625171, 0.0017579115785, 0.034601288602, 0.2660903504058, 0.015900254619, 0.209609177299, 0.0060996695608, -0.0184076524004, -0.0117591742851, 0.0028271050665},
                                     {0.0015250348828, 0.0008825719376, 0.025338189015, 0.018361883824, 0.011604749704, 0.0060996695608, 0.0045689273171, 0.0001703770682, -4.32991493E-05, 0.0006619896269},
                                     {-0.0036897412266, -0.0007451549151, -0.0250581924863, -0.0494731474627, -0.00716752425, -0.0184076524004, 0.0001703770682, 0.7232450174937, 0.3671484353358, 0.115176664344},
                                     {-0.0011782859628, 0.0003200241335, -0.0138781910121, -0.0253024275092, -0.0063921677018, -0.0117591742851, -4.32991493E-05, 0.3671484353358, 0.2182295588757, 0.0405422050588},
                                     {-0.0028582078385, -0.0026452093588, 0.000828445205, 0.0032228082817, 0.0024249768048, 0.0028271050665, 0.0006619896269, 0.115176664344, 0.0405422050588, 0.0809451130297}});

            //C. MDS FOR CICR6
            cumweights.Add(1.0000000E+00);
            // Six parameters with a 6 by 6 covariance; the model 3 branch reads beta rows up to 5.
            // Its cumulative weight of 1.0 closes the sequence.
            means.Add(new double[] { 3.539500E-02, -6.379507E-01, 3.764923E+00, 1.560753E+00, 1.272096E-01, 2.212442E+00 });
            covms.Add(new double[,]{ {0.01577838500563, 0.00349744982251, 0.01800453888473, 0.00526088541898, 0.00140194902944, -0.02287368766335},
                                     {0.00349744982251, 0.01439428204012, 0.01070157492815, 0.00258876713893, 0.00105627670262, -0.01935243938044},
                                     {0.01800453888473, 0.01070157492815, 0.20951945662821, 0.10680905217631, 0.01517933606191, 0.01037664043201},
                                     {0.00526088541898, 0.00258876713893, 0.10680905217631, 0.07518788133766, 0.00518656676777, 0.00527783796933},
                                     {0.00140194902944, 0.00105627670262, 0.01517933606191, 0.00518656676777, 0.00344658410715, -2.862115826E-05},
                                     {-0.02287368766335, -0.01935243938044, 0.01037664043201, 0.00527783796933, -2.862115826E-05, 0.23623472135793}});

            // Called only after all four components are in the lists.
            GenerateRisks();
        }

        /// <summary>
        /// Returns probabilities of baseline incidences and excess cases (uncertainty wise)
        /// </summary>
        protected override void RiskModelBaseExcess(int[] modelNo, double[,] beta, Organs org,
                                           out double[,] modelBase, out double[,] modelExcess)
        {
            // Rows are years after exposure (m) and columns are uncertainty samples (r), both
            // sized from baseline. modelNo and each beta row need at least as many entries as
            // there are columns.
            modelBase = new double[baseline.GetLength(0), baseline.GetLength(1)];
            modelExcess = new double[baseline.GetLength(0), baseline.GetLength(1)];
            double pA = patient.Age;
            // Age effect centred at 30 in steps of ten years: age 50 gives e = 2 and age 25 gives
            // -0.5. It is the same for every year and sample.
            double e = (pA - 30.0) / 10.0;

            //LOOP OVER UNCERTAINTY DISTRIBUTIONS
            for (int r = 0; r < modelBase.GetLength(1); r++)
            {
                //SET UP ORGAN DOSE AND DERIVE COMBINED DOSE EFFECT
                double[] quantileDoses = organDoses.QuantileMeans(org, r);
                // Dose effect for this sample. Models 0 and 1 use a linear response whose slope
                // changes at dose 0.7: with slopes 2 and 1, a dose of 1.0 gives 0.7*2 +
                // 1*(1.0-0.7) = 1.7, and 0.5 gives 1.0. Other models use the squared dose and
                // apply their slope later, so quantiles 0.5 and 1.5 give (0.25 + 2.25)/2 = 1.25
                // after averaging.
                double DE = 0;
                if (modelNo[r] == 0)
                    foreach (double d in quantileDoses)
                        if (d < 0.7)
                            DE += beta[9, r] * d;
                        else
                            DE += 0.7 * beta[9, r] + beta[10, r] * (d - 0.7);
                else if (modelNo[r] == 1)
                    foreach (double d in quantileDoses)
                        if (d < 0.7)
                            DE += beta[5, r] * d;
                        else
                            DE += 0.7 * beta[5, r] + beta[6, r] * (d - 0.7);
                else
                    foreach (double d in quantileDoses)
                        DE += d * d;
                // quantileDoses must hold at least one value; an empty array gives 0/0, so DE
                // becomes NaN.
                DE /= quantileDoses.Length;

                //LOOP OVER AGES (INCIDENCE)
                for (int m = 0; m < modelBase.GetLength(0); m++)
                {
                    //COMPUTE ATTAINED AGE
                    double aI = pA + m;
                    // Attained age is the patient age plus years since exposure, held between 5
                    // and 56 years later. For age 40, m = 0 gives 45, m = 30 gives 70 and m = 90
                    // gives 96.
                    if (aI - pA > 56)
                        aI = pA + 56;
                    else if (aI - pA < 5)
                        aI = pA + 5;
                    // Log of attained age relative to 70, so attained age 70 gives 0 and every
                    // lnaI term drops out. Attained age 35 gives about -0.69.
                    double lnaI = Math.Log(aI / 70.0);

                    //ASSOCIATED RISKS
                    if (modelNo[r] == 0)
                    {
                        // Models 0 and 2 share one baseline: quadratic in lnaI through beta rows 3
                        // and 5, plus the age term on row 6.
                        modelBase[m, r] = Math.Exp(beta[1, r] + beta[3, r] * lnaI + beta[5, r] * lnaI * lnaI + beta[6, r] * e);
                        // Model 0 excess is the piecewise dose effect times an age factor from
                        // rows 7 and 8, not tied to the baseline. At attained age 70 the factor is
                        // 1, so the excess equals DE.
                        modelExcess[m, r] = DE * Math.Exp(beta[7, r] * lnaI + beta[8, r] * lnaI * lnaI);
                    }
                    else if (modelNo[r] == 1)
                    {
                        // Models 1 and 3 use rows 2 and 3 for the lnaI terms and row 4 for the age
                        // term.
                        modelBase[m, r] = Math.Exp(beta[1, r] + beta[2, r] * lnaI + beta[3, r] * lnaI * lnaI + beta[4, r] * e);
                        // Model 1 excess is relative: the baseline times DE, where DE already
                        // holds the slopes from rows 5 and 6.
                        modelExcess[m, r] = modelBase[m, r] * DE;
                    }
                    else if (modelNo[r] == 2)
                    {
                        // Same baseline as model 0.
                        modelBase[m, r] = Math.Exp(beta[1, r] + beta[3, r] * lnaI + beta[5, r] * lnaI * lnaI + beta[6, r] * e);
                        // Model 2 takes the squared-dose average, scales it by row 9 and a fixed
                        // factor 1.12, and applies the same age factor as model 0.
                        modelExcess[m, r] = 1.12 * beta[9, r] * DE * Math.Exp(beta[7, r] * lnaI + beta[8, r] * lnaI * lnaI);
                    }
                    else
                    {
                        // Baseline as in model 1. This branch covers every modelNo other than 0, 1
                        // and 2.
                        modelBase[m, r] = Math.Exp(beta[1, r] + beta[2, r] * lnaI + beta[3, r] * lnaI * lnaI + beta[4, r] * e);
                        // Relative excess with a quadratic dose: baseline times 1.12, times row 5,
                        // times the squared-dose average.
                        modelExcess[m, r] = modelBase[m, r] * 1.12 * beta[5, r] * DE;
                    }
                    // Baseline and excess get the same 1e-4 factor, so their ratio stays as
                    // computed above.
                    modelBase[m, r] *= 0.0001; //Per 10000 person years
                    modelExcess[m, r] *= 0.0001; //Per 10000 person years
                }
            }
        }
    }
}
