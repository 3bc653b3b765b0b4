/*
 * Computes high-dose leukaemia excess risk for ten leukaemia ICD groups, all tied to red bone
 * marrow, as a mixture of five dose-response models. For each column, SampleBeta draws a selector
 * in row 0, a latency midpoint in row 1 and model parameters in rows 2 and 3. RiskModelERR reads
 * the same selector bands to pick the matching dose-response and multiplies it by a latency curve.
 * The constructor triggers generation through the inherited GenerateRisks.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Distributions;


namespace PASSOS
{
    class DiseaseRiskPASSOShighLeukaemia: DiseaseRiskMult
    {
        public DiseaseRiskPASSOShighLeukaemia(Patient pat, OrganDoses od, BaselineRisks br) :
            base(pat, od, br,
                new Organs[] {
                    Organs.RBM, Organs.RBM, Organs.RBM, Organs.RBM, Organs.RBM,
                    Organs.RBM, Organs.RBM, Organs.RBM, Organs.RBM, Organs.RBM},
                new string[] {
                    "C91.0", "C91.1", "C91.2-9", "C92.0", "C92.1",
                    "C92.2-9", "C93", "C94", "C95", "C96"})
        {
            GenerateRisks();
        }

        protected override double[,] RiskModelERR(double[,] beta, Organs org)
        {
            double[,] result = new double[baseline.GetLength(0), baseline.GetLength(1)];
            for (int i = 0; i < result.GetLength(1); i++)
            {
                // The selector bands match SampleBeta. [0, 0.25) averages (1 + b2·d)·exp(−b3·d) −
                // 1 over the quantile mean doses. [0.25, 0.375) and [0.75, 1) are linear in the
                // mean dose. [0.375, 0.5) is linear-exponential at the mean dose. [0.5, 0.75)
                // averages b2·d·exp(−γd) and adds a time decay.
                double initPart;
                double lagModelPart = 0;
                if (beta[0, i] < 0.25)
                {
                    double[] meanDoses = organDoses.QuantileMeans(org, i);
                    initPart = 0;
                    foreach (double dose in meanDoses)
                        initPart += (1 + beta[2, i] * dose) * Math.Exp(-beta[3, i] * dose);
                    initPart /= meanDoses.Length;
                    initPart--;
                }
                else if (beta[0, i] < 0.375)
                {
                    double meanDose = organDoses.Mean(org, i);
                    initPart = beta[2, i] * meanDose; 
                }
                else if (beta[0, i] < 0.5)
                {
                    double meanDose = organDoses.Mean(org, i);
                    double gamm = beta[3, i];
                    // For mean doses above 5, the exponential factor uses a coefficient of at
                    // least 0.15.
                    if (meanDose > 5 && gamm < 0.15) //Max value in model
                        gamm = 0.15;
                    initPart = (1 + beta[2, i] * meanDose) * Math.Exp(- gamm * meanDose) - 1;
                }
                else if (beta[0, i] < 0.75)
                {
                    double[] meanDoses = organDoses.QuantileMeans(org, i);
                    double gamm = beta[3, i];
                    initPart = 0;
                    foreach (double dose in meanDoses)
                        initPart += beta[2, i] * dose * Math.Exp(- gamm * dose);
                    initPart /= meanDoses.Length;
                    // The factor exp(0.058·10) cancels the decay exp(−0.058·j) applied below at
                    // row j = 10, so that row carries the plain averaged term.
                    initPart *= Math.Exp(0.058 * 10.0);
                    lagModelPart = 0.058;
                }
                else
                {
                    double meanDose = organDoses.Mean(org, i);
                    initPart = beta[2, i] * meanDose;
                }

                // The excess relative risk is floored here, so it never falls below −1.
                if (initPart < -1)
                {
                    initPart = -1;
                }
                for (int j = 0; j < result.GetLength(0); j++)
                {
                    // The latency weight is 1/(1 + (b1/j)^k) with k = 1/0.1305. At j = 0 the ratio
                    // is infinite and the weight is 0. At j = b1 the weight is 0.5, and for b1 =
                    // 1.5, j = 3 it is about 0.995.
                    double latPart = 1.0 / (1 + Math.Pow(beta[1, i] / j, 7.662835249042145));
                    result[j, i] = initPart * latPart * Math.Exp(-lagModelPart*j);
                }
            }
            return result;
        }

        protected override double[,] SampleBeta()
        {
            double[,] saBeta = new double[4, baseline.GetLength(1)];
            ContinuousUniform cu = new ContinuousUniform(0d, 1d, rand);
            // Latency midpoint for row 1, uniform in 1.25..1.75.
            ContinuousUniform cuS = new ContinuousUniform(1.25, 1.75, rand);
            // Bivariate normal for the first model: means log(9.8) and log(1.79), standard
            // deviations 0.6 and 0.25, correlation 0.7. A 1×1 identity column covariance makes the
            // MatrixNormal a plain normal over a 2-vector.
            Matrix<double> a2dMean = Matrix<double>.Build.DenseOfColumnArrays(
                new double[][] {
                    new double[] { Math.Log(9.8), Math.Log(1.79) }
                });
            double mLogA1 = 0.6;
            double mLogA2 = 0.25;
            double rho = 0.7;
            double[,] covLogaLog2 = 
                new double[,] {
                    { mLogA1 * mLogA1, rho * mLogA1 * mLogA2 },
                    { rho * mLogA1 * mLogA2, mLogA2 * mLogA2 }
            };
            Matrix<double> a2dCov = Matrix<double>.Build.DenseOfArray(covLogaLog2);
            Matrix<double> a2dMat = Matrix<double>.Build.DenseIdentity(1);
            MatrixNormal matA12d = new MatrixNormal(a2dMean, a2dCov, a2dMat, rand);


            // The log-scale normals use a spread of log(ratio)/(2·1.96), the usual 95%-interval
            // conversion. exp(sample) − 1 turns a log-scale draw back into an excess per unit
            // dose.
            Normal normLineal = new Normal(Math.Log(1.13), Math.Log(1.27 / 1.04) / 2.0 / 1.96, rand);
            Normal normQuad = new Normal(Math.Log(5.69), Math.Log(6.857142857142857) / 2.0 / 1.96, rand);
            Normal normBetaB = new Normal(0.90, 0.2678571428571428, rand);
            Normal normConvergent = new Normal(Math.Log(13.37), Math.Log(16.32923076923077) / 2.0 / 1.96, rand);
            Normal normBetaU = new Normal(0.53, 0.15816326530612246, rand);
            Normal normErre = new Normal(Math.Log(3.7), Math.Log(10.833333333333334) / 2.0 / 1.96, rand);
            for (int i = 0; i < saBeta.GetLength(1); i++)
            {
                saBeta[0, i] = cu.Sample();
                saBeta[1, i] = cuS.Sample();
                // Rows 2 and 3 are filled per band; bands that set only row 2 leave row 3 at zero.
                if (saBeta[0, i] < 0.25)
                {
                    Matrix<double> sample = matA12d.Sample();
                    // 0.1·(exp(x) − 1): at the means this gives 0.1·8.8 = 0.88 and 0.1·0.79 =
                    // 0.079.
                    saBeta[2, i] = 0.1*(Math.Exp(sample[0, 0]) -1);
                    saBeta[3, i] = 0.1*(Math.Exp(sample[1, 0]) - 1);
                }
                else if (saBeta[0, i] < 0.375)
                {
                    saBeta[2, i] = Math.Exp(normLineal.Sample()) - 1;
                }
                else if (saBeta[0, i] < 0.5)
                {
                    saBeta[2, i] = Math.Exp(normQuad.Sample()) - 1;
                    saBeta[3, i] = normBetaB.Sample();
                }
                else if (saBeta[0, i] < 0.75)
                {
                    saBeta[2, i] = Math.Exp(normConvergent.Sample()) - 1;
                    double betaU = normBetaU.Sample();
                    // Clamping to [0.01, 0.99] keeps −log(betaU) finite and positive, between
                    // about 0.01 and 4.6.
                    betaU = Math.Min(Math.Max(betaU, 0.01), 0.99);
                    saBeta[3, i] = -Math.Log(betaU);
                }
                else
                {
                    saBeta[2, i] = 0.1*(Math.Exp(normErre.Sample()) - 1);
                }
            }
            return saBeta;
        }
    }
}
