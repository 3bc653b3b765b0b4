using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for leukemia (C91.0, C91.2-9), cox model
    /// </summary>
    public class DiseaseRiskProzesHEM1 : DiseaseRiskProzesLeukaemia
    {
        /// <summary>
        /// Two codes, both using red bone marrow doses, one column each.
        /// </summary>
        public DiseaseRiskProzesHEM1(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br, new Organs[] { Organs.RBM, Organs.RBM }, new String[] { "C91.0", "C91.2-9" })
        {
            // though Menarche is not in the module, earlier modules such as leukeamia type I use a menarche
            // age variable that will not stop when patient reaches 56 as the attained age

            cumweights = new List<double>();
            means = new List<double[]>();
            covms = new List<double[,]>();

            // model for cases smoking
            cumweights.Add(0.773818574);
            // Five values per model; the cumulative weights give shares of 0.7738 and 0.2262.
            means.Add(new double[] { -2.349729, 1.719998, 0.2710087, -1.785184, -0.9338228 });
            covms.Add(new double[,] { {0.0697097363, 0.0974655166, -0.0045996734, -0.011864726, -0.0006394685},
                {0.0974655166, 0.5886385732, 0.0006557799, -0.002275817, 0.0062372662},
                {-0.0045996734, 0.0006557799, 0.0182276236, 0.041611528, -0.0240778545},
                {-0.0118647262, -0.0022758167, 0.0416115277, 0.136781791, -0.0122302275},
                {-0.0006394685, 0.0062372662, -0.0240778545, -0.012230228, 0.2308765061} });

            // model for non cases
            cumweights.Add(1.0);
            means.Add(new double[] { -2.335282, 1.270003, 0.1690815, -1.867003, -0.9071656 });
            covms.Add(new double[,] { {0.068565337, 0.121150957, -0.0019744, -0.01017584, 0.005909569},
                {0.121150957, 0.65547959, -0.002958811, -0.03110395, 0.044533388},
                {-0.0019744, -0.002958811, 0.007631007, 0.02768358, -0.016826811},
                {-0.010175842, -0.031103946, 0.027683578, 0.14637367, -0.015878655},
                {0.005909569, 0.044533388, -0.016826811, -0.01587865, 0.262576498} });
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
            modelBase = new double[baseline.GetLength(0), baseline.GetLength(1)];
            modelExcess = new double[baseline.GetLength(0), baseline.GetLength(1)];

            // covariates
            double age = patient.Age;
            double[] organMean = organDoses.Means(org);

            // find risk in each period for each relevant cancer type
            // modelNo array indicates which cancers share rates with others
            for (int i = 0; i < modelBase.GetLength(1); i++) // each cancer type under consideration
            {
                double tempMean = 0; // tempMean to average quantile simulations
                if (modelNo[i] > 0) // cases smoking
                {
                    // Quantile doses for type i. The array must not be empty, since the division
                    // below would then give 0/0 and make every excess NaN.
                    double[] IDARCres = organDoses.QuantileMeans(org, i);
                    // sum formula 812 of JandD
                    foreach (var lamda in IDARCres)
                    {
                        // Averages 1.12·beta[2]·λ². Quantile doses 1 and 2 give 1.12·beta[2]·(1 +
                        // 4)/2 = 2.8·beta[2].
                        tempMean += 1.12 * beta[2, i] * lamda * lamda;
                    }
                    tempMean /= IDARCres.Length;
                }
                for (int j = 0; j < modelBase.GetLength(0); j++) // each year of simulation
                {
                    // find attained age within bounds, menarche age not required
                    double ataj = age + j;
                    // Offsets are held between 5 and 56; with age 20, years 0 to 4 all use
                    // attained age 25.
                    if (ataj - age > 56) ataj = age + 56;
                    else if (ataj - age < 5) ataj = age + 5;

                    // convert to log
                    double x1ij = Math.Log(ataj / 70.0);

                    // This model has no age-at-exposure covariate.
                    modelBase[j, i] = Math.Exp(beta[0, i] + beta[1, i] * x1ij); // basline not included in meanXbeta term
                    if (modelNo[i] == 0) // dosed
                    {
                        // Dosed model: linear in the mean dose, with the modifier exp(beta[3]·x1ij
                        // + beta[4]).
                        modelExcess[j, i] = beta[2, i] * organMean[i] * Math.Exp(beta[3, i] * x1ij + beta[4, i]);
                    }
                    else // nondosed
                    {
                        // Other models use the quantile average, computed once per type before the
                        // year loop.
                        modelExcess[j, i] = tempMean * Math.Exp(beta[3, i] * x1ij + beta[4, i]);
                    }

                    // convert from 100,000 PYRS to PYs
                    modelBase[j, i] *= 0.0001;
                    modelExcess[j, i] *= 0.0001;
                }
            }
        }
    }
}
