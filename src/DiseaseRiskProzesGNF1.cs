using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for cervical cancer (C53), relies on judgment
    /// </summary>
    public class DiseaseRiskProzesGNF1 : DiseaseRiskProzesSolid
    {
        /// <summary>
        /// Cervical cancer only: one organ and one code, so every per-type array below has a single
        /// column.
        /// </summary>
        public DiseaseRiskProzesGNF1(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br, new Organs[] { Organs.Uterus }, new string[] { "C53" })
        {
            // relies on judgment

            // 2 models for crossed EAR based on PYRS
            // JandD table G.20
            cumweights = new List<double>();
            // Each mean vector must match its covariance matrix in size; both models here carry 8
            // values, read as beta[0] to beta[7]. The weights are cumulative.
            means = new List<double[]>();
            covms = new List<double[,]>();

            // ModelNo = 1, cases smoking
            cumweights.Add(0.5708);
            // alpha 0  alpha 1   alpha 2    alpha 3      alpha 4     alpha 5  alpha 6   theta0     theta1
            means.Add(new double[] { 0.745516713, -6.617926485, -7.401657711, 0.346508089,
                -0.030614868, 7.266173678, 48.02057161, 0.5651073 });
            covms.Add(new double[,] {{0.387358575, 1.511248512, 1.360715904, -0.001706775, 0.000178378, -1.38666329, 1.627837238, -0.134428335 },
                { 1.511248512, 6.065635522, 5.578577298, -0.008891918, 0.001473815, -5.842047119, 5.785514494, -0.562211224 },
                { 1.360715904, 5.578577298, 5.278003253, -0.005432554, 0.000305263, -5.567116152, 4.815642537, -0.563211885 },
                { -0.001706775, -0.008891918, -0.005432554, 0.001058747, -0.0000794, 0.006036535, -0.000408444, 0.002685809 },
                { 0.000178378, 0.001473815, 0.000305263, -0.0000794, 0.000199859, -0.003555368, 0.00007, -0.000610185 },
                { -1.38666329, -5.842047119, -5.567116152, 0.006036535, -0.003555368, 6.774619585, -3.441821192, 0.58608374 },
                { 1.627837238, 5.785514494, 4.815642537, -0.000408444, 0.00007, -3.441821192, 10.23683891, -0.389944006 },
                { -0.134428335, -0.562211224, -0.563211885, 0.002685809, -0.000610185, 0.58608374, -0.389944006, 0.469603599 } });

            // ModelNo = 0, non cases
            cumweights.Add(1);
            // The cumulative weight ends at 1, so this model takes the remaining 0.4292 share
            // after the first model's 0.5708.
            means.Add(new double[] { 0.905003878665205, -5.91806370843475, -6.69202209180154, 0.342793930519874,
                -0.0296502156462165, 6.51547310639587, 48.5023098514073, 0.05553050485797 });
            covms.Add(new double[,] {{ 0.317196814355173, 1.18328504750696, 1.0064283093557, -0.000687037182763136,
                -0.0000748231738686653, -0.9164384718371, 1.96448886967353, -0.00121923617723302 },
                { 1.18328504750696, 4.56579223690958, 3.98401181466154, -0.00471781743536757, 0.000455011239492871,
                    -3.82422836537535, 6.74619101970768, 0.00104666400023716 },
                { 1.0064283093557, 3.98401181466154, 3.6032299435388, -0.00144797299612353,
                    -0.000642166417427138, -3.533508494569, 5.34213162830443, 0.000614927349614527 },
                { -0.000687037182763136, -0.00471781743536757, -0.00144797299612353, 0.00102279157864623,
                    -0.0000711273702440487, 0.00204020644960334, 0.00349265293083556, 0.0000143195337931946 },
                { -0.0000748231738686653, 0.000455011239492871, -0.000642166417427138, -0.0000711273702440487,
                    0.000194709410801513, -0.00258009166083308, -0.000850605370967709, 0.0000186104259438468 },
                { -0.9164384718371, -3.82422836537535, -3.533508494569, 0.00204020644960334,
                    -0.00258009166083308, 4.52313395317982, -2.93289720989717, 0.00021210653676812 },
                { 1.96448886967353, 6.74619101970768, 5.34213162830443, 0.00349265293083556, -0.000850605370967709,
                    -2.93289720989717, 16.5231388366668, 0.00240288989352881 },
                { -0.00121923617723302, 0.00104666400023716, 0.000614927349614527, 0.0000143195337931946,
                    0.0000186104259438468, 0.00021210653676812, 0.00240288989352881, 0.0178323588956933 } });
            // GenerateRisks reads cumweights, means and covms, so it has to stay after all three
            // are filled.
            GenerateRisks();
        }

        /// <summary>
        /// Return pre-processed risk parameter values.
        /// </summary>
        /// <param name="modelNo">Vector of model numbers for each risk projection.</param>
        /// <param name="beta">Model parameter values.</param>
        /// <param name="org">Organ of interest.</param>
        /// <param name="modelBase">Model with baseline and covariates.</param>
        /// <param name="modelExcess">Model with excess and covariates.</param>
        protected override void RiskModelBaseExcess(int[] modelNo, double[,] beta, Organs org,
           out double[,] modelBase, out double[,] modelExcess)
        {
            // Outputs take the baseline's shape: rows are simulation years and columns are cancer
            // types.
            modelBase = new double[baseline.GetLength(0), baseline.GetLength(1)];
            modelExcess = new double[baseline.GetLength(0), baseline.GetLength(1)];

            // covariates
            double age = patient.Age;
            // Age is centred at 30 and scaled per decade; age 45 gives e = 1.5 and age 20 gives e
            // = -1.
            double e = (age - 30) / 10.0;
            double[] organMean = organDoses.Means(org);

            // find risk in each period for each relevant cancer type
            // modelNo array indicates which cancers share rates with others
            for (int i = 0; i < modelBase.GetLength(1); i++) // each cancer type under consideration
            {
                for (int j = 0; j < modelBase.GetLength(0); j++) // each year of simulation
                {
                    // find attained age in year j with the following restrictions
                    double ataj = age + j;
                    // Attained age stops rising 53 years after the start; with age 40, year 53 and
                    // all later years use ataj = 93.
                    if (ataj - age > 53) ataj = age + 53;
                    // log(ataj/70) is 0 at attained age 70 and negative below it.
                    double x1ij = Math.Log(ataj / 70.0);
                    // Hinge term: it is 0 until attained age passes beta[6] (about 48 in the
                    // means), then grows as the log of the ratio.
                    double x2ij = Math.Max(0, Math.Log(ataj / beta[6, i]));

                    // The baseline is exponential in the covariates, so it stays positive for any
                    // sampled beta.
                    modelBase[j, i] = Math.Exp(beta[0, i] + beta[1, i] * x1ij + beta[2, i] * x1ij * x1ij +
                        beta[3, i] * e + beta[4, i] * e * e + beta[5, i] * x2ij * x2ij);
                    if (modelNo[i] == 1)
                    {
                        // Model 1 is multiplicative: the excess scales with the unscaled baseline.
                        // It must run before the 0.0001 step below, or that factor would apply
                        // twice.
                        modelExcess[j, i] = beta[7, i] * organMean[i] * modelBase[j, i];
                    }
                    else
                    {
                        // Other models add an excess proportional to dose that does not vary with
                        // attained age.
                        modelExcess[j, i] = beta[7, i] * organMean[i];
                    }

                    // convert from 100,000 PYRS to PYs
                    modelBase[j, i] *= 0.0001;
                    // Both rates shrink by the same 0.0001 factor, so a rate of 25 becomes 0.0025
                    // and their ratio is unchanged.
                    modelExcess[j, i] *= 0.0001;
                }
            }
        }
    }
    /// <summary>
    /// Risks for an individual for ( C51, C54-C58), 
    /// flat liner based on article using combined, male and female
    /// </summary>
    public class DiseaseRiskProzesGNF2 : DiseaseRiskProzesFlatLiner
    {
        /// <summary>
        /// The six codes map by position to the six organ entries, so the organ order must follow
        /// the code order.
        /// </summary>
        public DiseaseRiskProzesGNF2(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br, 
            new Organs[] { Organs.Bladder, Organs.Uterus, Organs.Uterus, Organs.Ovaries, Organs.Bladder, Organs.Uterus }, 
            new string[] { "C51", "C54", "C55", "C56", "C57", "C58" })
        {
            // flat liner model from HPA document
            // this article does not look for these cancer types separately only combined, so the same model form is used for all six types 

            // modelNo is vector of integers to reference which cancers share the same model
            // modelNo 0 = cases smoking

            // models are parameterized for male and female combined
            // 2 models for dosed cases smoking and non cases smoking

            cumweights = new List<double>();
            // Both models have 5 values, read as beta[0] to beta[4]; the cumulative weights give
            // shares of 0.7241 and 0.2759.
            means = new List<double[]>();
            covms = new List<double[,]>();

            // dosed cases smoking
            cumweights.Add(0.7241);
            // alpha0   alpha1  alpha2   alpha3      theta
            means.Add(new double[] { 1.48975428138199, 1.09914901564562, -2.98225928572783, -0.121970785382266, 0.347686297393131 });
            covms.Add(new double[,] { {0.00337216437682017,0.00657943549432313,-0.00423543384970164,-0.000596322381951730,-0.00384450756082484},
                {0.00657943549432313,0.174542059772580   ,0.224437435566709   ,-0.00965828041594593,0.00170735590456541},
                {-0.00423543384970164,0.224437435566709   ,0.518389261069870   ,-0.00534524544057780,0.00178880553231279},
                {-0.000596322381951730,-0.00965828041594593,-0.00534524544057780, 0.00181443487155129,0.0000212620106846948},
                {-0.00384450756082484,0.00170735590456541,0.00178880553231279,0.0000212620106846948,0.0500921849096300}
            });

            // nondosed cases smoking attained never dosed
            cumweights.Add(1);
            // alpha0 alpha1 alpha2 alpha3 theta
            means.Add(new double[] { 1.50846731173609, 1.07146043282774, -3.12941666480826, -0.120285379875933, 0.489310881369833 });
            covms.Add(new double[,] {{0.0032298242076934, 0.00674652038276446, -0.00442199162939951, -0.000624290848387267, -0.00382378493131549 },
                { 0.00674652038276446, 0.180667794814734, 0.238845497861313, -0.00986512120000725, -0.00430430584984064 },
                { -0.00442199162939951, 0.238845497861313, 0.57743157782864, -0.00554081364778941, -0.0377699125582559 },
                { -0.000624290848387267, -0.00986512120000725, -0.00554081364778941, 0.00185620918664867, 0.00060059167480962 },
                { -0.00382378493131549, -0.00430430584984064, -0.0377699125582559, 0.00060059167480962, 0.219542495016926 } });

            // Must follow the three list assignments, which GenerateRisks reads.
            GenerateRisks();
        }
    }
}
