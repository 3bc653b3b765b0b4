/*
 * Computes cardiovascular excess risk over five ICD ranges with a linear dose model whose effect
 * ramps in over the first 20 rows. Risks are generated in the constructor through the inherited
 * GenerateRisks. SampleBeta supplies the per-column parameters that RiskModelERR reads.
 */
using System;
using MathNet.Numerics.Distributions;

namespace PASSOS
{
    class DiseaseRiskPASSOShighCVD: DiseaseRiskMult
    {
        public DiseaseRiskPASSOShighCVD(Patient pat, OrganDoses od, BaselineRisks br) : 
            base(pat, od, br,
                new Organs[5], 
                new string[] { "I05-I09", "I10-I15", "I20-I25", "I26-I28", "I30-I52"})
        {
            GenerateRisks();
        }

        protected override double[,] RiskModelERR(double[,] beta, Organs org)
        {
            // For each column i, excess = (exp(beta[1,i]) − 1) × mean organ dose. Rows j < 20 are
            // scaled by a factor rising linearly from beta[0,i] to 1; for example, beta[0,i] = 0.4
            // at j = 10 gives 0.7.
            double[,] result = new double[baseline.GetLength(0), baseline.GetLength(1)];
            for (int i = 0; i < result.GetLength(1); i++)
            {
                double meanDose = organDoses.Mean(org, i);
                double baseRisk = (Math.Exp(beta[1, i]) - 1.0) * meanDose;
                for (int j = 0; j < result.GetLength(0); j++)
                {
                    double lat = 1.0;
                    if (j < 20)
                    {
                        lat = beta[0, i] + (1.0 - beta[0, i]) * j / 20.0;
                    }
                    result[j, i] = baseRisk * lat;
                }
            }
            return result;
        }

        protected override double[,] SampleBeta()
        {
            double[,] saBeta = new double[2, baseline.GetLength(1)];
            ContinuousUniform cu = new ContinuousUniform(0,1, rand);
            // Row 1 is normal on the log scale around log(1.08), so at the mean, exp(beta) − 1 =
            // 0.08 per unit dose. Row 0, the start of the ramp, is uniform in 0..1.
            Normal no = new Normal(
                Math.Log(1.08), 
                Math.Log(1.0377358490566038) / 2.0 / 1.96, rand);
            for (int i = 0; i < saBeta.GetLength(1); i++)
            {
                saBeta[0, i] = cu.Sample();
                saBeta[1, i] = no.Sample();
            }
            return saBeta;
        }
    }
}
