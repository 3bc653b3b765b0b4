using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for kidney and bladder cancer (C64-C68), 
    /// linear model with curvature based on JandD appendix
    /// </summary>
    public class DiseaseRiskProzesURI : DiseaseRiskProzesSolid
    {
        /// <summary>
        /// Five codes, three with kidney doses and two with bladder doses, aligned by position with
        /// the organ list.
        /// </summary>
        public DiseaseRiskProzesURI(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Kidneys, Organs.Kidneys, Organs.Kidneys, Organs.Bladder, Organs.Bladder }, 
            new string[] { "C64", "C65", "C66", "C67", "C68" })
        {
            // kidney and bladder cancer task team

            // modelNo vector of integers to reference which cancers share the same model
            // modelBase includes all coefficents, intercept, and covariates in matrix

            // 2 models for crossed EAR's
            cumweights = new List<double>();
            // The models differ in length: 9 values in the first and 10 in the second. The loop
            // reads up to beta[8] and beta[9] respectively. The cumulative weights give shares of
            // 0.4702 and 0.5298.
            means = new List<double[]>();
            covms = new List<double[,]>();

            // cancer cases smoking all years
            cumweights.Add(0.4702);
            //alpha0    alpha1    alpha2    alpha3      alpha4      alpha5      alpha6      theta0      theta1
            means.Add(new double[] { 1.79528586436798, -0.660420951672872, 7.06779673198228, -0.261828119298156, 0.0326795189465588, -14.5621127839192,
                69.570295754885, 1.21495256658627, 0.728665116112777 });
            covms.Add(new double[,] {{ 0.00555154421345924, 0.000458141763813613, 0.0150764583492725, -1.60813207749455e-05, -0.00028010477808028,
                0.162587789975763, -0.169768267748109, -0.00637356463516224, -0.00384237270671353 },
                { 0.000458141763813613, 0.00189934249901272, -0.00058794919151758, 2.84939293978979e-05, 6.45886406431849e-05, -0.00206933405868188,
                    -0.00193323305784114, -0.00369233751483057, -0.00600744240092298 },
                { 0.0150764583492725, -0.00058794919151758, 0.184622558185186, -0.00789461863618952, 0.00248545540556417, 0.368880016743489,
                    -0.759403760555154, 0.000545565867625573, 0.000188731994496201 },
                { -1.60813207749455e-05, 2.84939293978979e-05, -0.00789461863618952, 0.00124103241587941, -0.000206766439256438, 0.0204987538545597,
                    -0.00644965689922541, -4.89758038926141e-05, 4.01108279432136e-05 },
                { -0.00028010477808028, 6.45886406431849e-05, 0.00248545540556417, -0.000206766439256438, 0.000241414240208968, -0.00723055966673071,
                    -0.00450281761167021, 7.09511334623368e-05, 1.07919169061628e-05 },
                { 0.162587789975763, -0.00206933405868188, 0.368880016743489, 0.0204987538545597, -0.00723055966673071, 35.846010958413, -19.260291102968,
                    -0.0015930373961373, 0.00224950557295772 },
                {  -0.169768267748109, -0.00193323305784114, -0.759403760555154, -0.00644965689922541, -0.00450281761167021, -19.260291102968,
                    13.8907926004536, 0.00937706638921091, 0.00379787663195741 },
                { -0.00637356463516224, -0.00369233751483057, 0.000545565867625573, -4.89758038926141e-05, 7.09511334623368e-05, -0.0015930373961373,
                    0.00937706638921091, 0.0821404229981883, 0.055666956478752 },
                { -0.00384237270671353, -0.00600744240092298, 0.000188731994496201, 4.01108279432136e-05, 1.07919169061628e-05, 0.00224950557295772,
                    0.00379787663195741, 0.055666956478752, 0.0820400525223713 } });

            // dosed cases smoking for JandD 1 1 year lag part
            cumweights.Add(1);
            // alpha0   alpha1   alpha2    alpha3      alpha4    alpha5      alpha6    theta0   theta1    theta2
            means.Add(new double[] { 2.25363232132456, -0.655659599818198, 10.5873935551661, 4.12026939684787, -0.285283047582277,
                0.0397198802979902, -13.3599625533485, 58.5952630262437, 4.19169193793511, 3.63437447549087 });
            covms.Add(new double[,] { {0.127113078018345, 0.000596184117214338, 0.619069853047237, 0.519514899919411, 0.000728977210674564,
                -0.000160349204226086, 0.0274554656172597, -1.59348538369453, -0.00852560321126413, -0.0202314726839146 },
                { 0.000596184117214338, 0.00174682529210638, -0.000254770101156857, -0.000202814083745463, 5.19517452884482e-05, 7.02703445178489e-05,
                    -0.00179167967768813, -0.00138437681348712, -0.00669936118142488, -0.00269054161167024 },
                { 0.619069853047237, -0.000254770101156857, 3.44349113779368, 3.01153988385102, -0.00958775491864559, 0.00469279406133225,
                    -1.12551361679363, -7.32381738223123, 0.0161549487476645, -0.132504559247208 },
                { 0.519514899919411, -0.000202814083745463, 3.01153988385102, 3.00828738434071, -0.00482840510491472, 0.00242796956988294,
                    -1.57512580623935, -5.88293600345333, 0.0246422744822308, -0.0533882765842868 },
                { 0.000728977210674564, 5.19517452884482e-05, -0.00958775491864559, -0.00482840510491472, 0.00145732958943817, -0.000255662284661987,
                    0.0243882031028056, -0.0205484326181058, -0.000895195594457075, 0.000648814612879583 },
                { -0.000160349204226086, 7.02703445178489e-05, 0.00469279406133225, 0.00242796956988294, -0.000255662284661987, 0.000278278132949059,
                    -0.0132143525882726, 0.002861723601156, 7.33776074635333e-05, -0.000600749351698807 },
                { 0.0274554656172597, -0.00179167967768813, -1.12551361679363, -1.57512580623935, 0.0243882031028056, -0.0132143525882726, 7.89730870206512,
                    -4.42589693875247, 0.0599593982308708, 0.0925231482985978 },
                {  -1.59348538369453, -0.00138437681348712, -7.32381738223123, -5.88293600345333, -0.0205484326181058, 0.002861723601156,
                    -4.42589693875247, 22.5739418752589, -0.109032135889351, 0.144859549243292 },
                { -0.00852560321126413, -0.00669936118142488, 0.0161549487476645, 0.0246422744822308, -0.000895195594457075, 7.33776074635333e-05, 0.0599593982308708,
                    -0.109032135889351, 1.09646523045697, 0.417297947193088  },
                { -0.0202314726839146, -0.00269054161167024, -0.132504559247208, -0.0533882765842868, 0.000648814612879583, -0.000600749351698807, 0.0925231482985978,
                    0.144859549243292, 0.417297947193088, 0.847883016467789 } });

            // Runs last because it reads the filled lists.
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
            // Age covariate centred at 30 per decade; age 50 gives e = 2.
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
                    // Year offsets past 53 reuse the year-53 attained age.
                    if (ataj - age > 53) ataj = age + 53;
                    double x1ij = Math.Log(ataj / 70.0);

                    // cases calcuated differently in this model
                    if (modelNo[i] == 0)
                    {
                        // The model 0 knot is beta[6] (about 69.6 in the means); below that
                        // attained age x2ij is 0.
                        double x2ij = Math.Max(0, Math.Log(ataj / beta[6, i]));
                        // dose effect to all years
                        modelBase[j, i] = Math.Exp(beta[0, i] + beta[1, i] + beta[2, i] * x1ij + 
                            beta[3, i] * e + beta[4, i] * e * e + beta[5, i] * x2ij * x2ij);
                        // Model 0 excess adds the two theta terms and multiplies by the baseline,
                        // so it has to be computed before the baseline is scaled.
                        modelExcess[j, i] = (beta[7, i] + beta[8, i]) * organMean[i] * modelBase[j, i];
                    }
                    else
                    {
                        // Model 1 shifts the indices up by one: the knot is beta[7] (about 58.6),
                        // and the quadratic in x1ij uses beta[2] and beta[3].
                        double x3ij = Math.Max(0, Math.Log(ataj / beta[7, i]));
                        // linear model with curvature
                        modelBase[j, i] = Math.Exp(beta[0, i] + beta[1, i] + beta[2, i] * x1ij + beta[3, i] * x1ij * x1ij + 
                            beta[4, i] * e + beta[5, i] * e * e + beta[6, i] * x3ij * x3ij);
                        // Additive excess that varies with attained age; at attained age 70, x1ij
                        // = 0 and the excess is beta[8] times the dose.
                        modelExcess[j, i] = beta[8, i] * Math.Exp(beta[9, i] * x1ij) * organMean[i];
                    }
                    
                    // convert from 100,000 PYRS to PYs
                    modelBase[j, i] *= 0.0001;
                    // The same 0.0001 factor on both rates keeps their ratio unchanged.
                    modelExcess[j, i] *= 0.0001;
                }
            }
        }
    }
}
