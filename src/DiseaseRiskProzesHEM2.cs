using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for lymphocytic leukemi (C91.1), 
    /// linear-quadratic/linear with exponential
    /// </summary>
    public class DiseaseRiskProzesHEM2 : DiseaseRiskProzesLeukaemia
    {
        /// <summary>
        /// Single code on red bone marrow, so the arrays have one column.
        /// </summary>
        public DiseaseRiskProzesHEM2(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br, new Organs[] { Organs.RBM }, new String[] { "C91.1" })
        {
            // modelNo vector of integers to reference which cancers share the same model
            // modelBase includes all coefficents, intercept, and covariates in matrix
            // 2 models for crossed EAR's

            cumweights = new List<double>();
            // Four alternatives of 6 values each. Cumulative weights 0.31, 0.5, 0.67 and 1 give
            // shares of 0.31, 0.19, 0.17 and 0.33.
            means = new List<double[]>();
            covms = new List<double[,]>();

            // model for CLL smoking cases
            cumweights.Add(0.310);
            //alpha0    alpha1      alpha2    alpha3      alpha4    theta0
            means.Add(new double[] { 1.241142, 0.7690516, 4.528421, 1.007862, 0.2493516, 0.6259771 });
            covms.Add(new double[,] { { 0.0061440266, 0.0001427512, 0.003704133, -0.005843868, 0.0002234598, -0.0037532 },
                { 0.0001427512, 0.0043010014, 0.003484725, 0.002601913, 0.0002386834, 0.0001180833 },
                { 0.0037041334, 0.0034847253, 0.090395432, 0.067585266, 0.0061546597, 0.0030645501 },
                { -0.005843868, 0.0026019128, 0.067585266, 0.185287223, 0.0022364785, -0.0233519637 },
                { 0.0002234598, 0.0002386834, 0.00615466, 0.002236478, 0.0013844004, 0.000171669 },
                { -0.0037532, 0.0001180833,0.00306455,-0.023351964,0.000171669,0.1262422903 } });

            // second half of first model
            cumweights.Add(0.500);
            // alpha0    alpha1    alpha2    alpha3         alpha4       theta0
            means.Add(new double[] { 1.197852, 0.7684044, 4.511762, 1.287973, 0.2481711, 0.6084062 });
            covms.Add(new double[,] { { 0.006682024752704972, 0.00017012613686377735, 0.004357680247539319, -0.0026877293466787263, 0.00021114261870751365, -0.01130892448087368 },
                { 0.00017012613686377735, 0.004296874106156578, 0.003332878944937368, 0.002160010336920633, 0.00023407126550685793, 5.477935391533913e-05 },
                { 0.004357680247539317, 0.0033328789449373676, 0.0853116372432868, 0.05534133554366761, 0.005962049167147006, 0.00139943477795914 },
                { -0.0026877293466787246, 0.002160010336920633, 0.05534133554366762, 0.09519477283744163, 0.002242314019536476, 0.0009695644193067823 },
                { 0.00021114261870751355, 0.00023407126550685796, 0.005962049167147007, 0.0022423140195364775, 0.0013449513940272568, 0.00018446962453549717 },
                { -0.011308924480873683, 5.477935391533905e-05, 0.001399434777959138, 0.0009695644193067823, 0.00018446962453549703, 0.11776674642802591 } });

            // model for never cases, first half of second model
            cumweights.Add(0.67);
            //alpha0   alpha1     alpha2    alpha3       alpha4     theta0
            means.Add(new double[] { 1.257128, 0.7612321, 4.537559, 1.180909, 0.250114, 0.1341785 });
            covms.Add(new double[,] { { 0.0057366636, 0.0001763376, 0.004145769, -0.003903038, 0.0002200117, -0.0004045797 },
                { 0.0001763376, 0.0043945594, 0.003166325, 0.002733608, 0.0002151899, -0.0008841211 },
                { 0.0041457691, 0.0031663246, 0.089301914, 0.059512488, 0.006180058, 0.0034754811 },
                { -0.0039030377, 0.0027336082, 0.059512488, 0.133923468, 0.0021376862, -0.0097082734 },
                { 0.0002200117, 0.0002151899, 0.006180058, 0.002137686, 0.0013749185, 0.0003151103 },
                { -0.0004045797, -0.0008841211, 0.00347548, -0.009708273, 0.0003151103, 0.0195661983 } });

            // second half of second model
            cumweights.Add(1.0);
            // alpha0    alpha1      alpha2    alpha3       alpha4     theta0
            means.Add(new double[] { 1.228882, 0.7415314, 4.513307, 1.289618, 0.2475759, 0.2935341 });
            covms.Add(new double[,] { { 0.005997881616155253, 0.0005448405192929285, 0.00434821862365515, -0.002693843648192921, 0.0002226146923121841, -0.0041328725505667685 },
                { 0.0005448405192929285, 0.004634869230495582, 0.003233598854699999, 0.0020827254741909574, 0.00022946651307871938, -0.003769204893259327 },
                { 0.004348218623655149, 0.003233598854699999, 0.08531061777799964, 0.05530409458275983, 0.005960986387777586, 0.0012892792292791477 },
                { -0.0026938436481929234, 0.002082725474190956, 0.05530409458275981, 0.09503767374536612, 0.002240154350982621, 0.0009730923079664716 },
                { 0.00022261469231218406, 0.00022946651307871938, 0.005960986387777586, 0.002240154350982622, 0.001344296648693182, 5.8009017891825635e-05 },
                { -0.004132872550566769, -0.0037692048932593276, 0.0012892792292791475, 0.0009730923079664717, 5.800901789182563e-05, 0.042195864472824904 } });
            // Reads the four filled lists, so it stays last.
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
            // Rows are years and the single column is C91.1.
            modelBase = new double[baseline.GetLength(0), baseline.GetLength(1)];
            modelExcess = new double[baseline.GetLength(0), baseline.GetLength(1)];

            // covariates
            double age = patient.Age;
            // Age covariate centred at 30 per decade; age 60 gives e = 3.
            double e = (age - 30) / 10.0;
            double[] organMean = organDoses.Means(org);

            // find risk in each period for each relevant cancer type
            // modelNo array indicates which cancers share rates with others
            for (int i = 0; i < modelBase.GetLength(1); i++) // each cancer type under consideration
            {
                // Attained age is held between 5 and 56 years past the start; age 30 gives 35 for
                // years 0 to 5, and 86 from year 56 on.
                for (int j = 0; j < modelBase.GetLength(0); j++) // each year of simulation
                {
                    // find attained age in year j
                    double ataj = age + j;

                    // age is within bounds, 56 years is sufficient
                    if (ataj - age > 56) ataj = age + 56;
                    else if (ataj - age < 5) ataj = age + 5;

                    // transform ages
                    double x1ij = Math.Log(ataj / 70.0);
                    // deviate from spreadsheet for 1a saying there is "No Dose" for modelNo = 1 and 2
                    modelBase[j, i] = Math.Exp(beta[1, i] + beta[2, i] * x1ij + beta[4, i] * e);

                    // linear or l-q with exponential
                    if (modelNo[i] == 2) // linear model
                    {
                        // modelNo 2 gives an additive excess, beta[5] times the dose, with no age
                        // dependence.
                        modelExcess[j, i] = beta[5, i] * organMean[i];
                    }
                    else if (modelNo[i] == 3) // quadratic model
                    {
                        // modelNo 3 scales the excess with the baseline, so it must be computed
                        // before the 0.0001 step; beta[5] = 0.63 and a dose of 1 give 0.63 times
                        // the baseline.
                        modelExcess[j, i] = modelBase[j, i] * beta[5, i] * organMean[i];
                    }
                    else modelExcess[j, i] = 0;

                    // convert from 100,000 PYRS to PYs
                    modelBase[j, i] *= 0.0001;
                    // Any other model number leaves the excess at 0, and scaling keeps it 0.
                    modelExcess[j, i] *= 0.0001;
                }
            }
        }
    }
}
