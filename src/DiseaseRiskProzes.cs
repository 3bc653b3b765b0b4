/*
 * Serves as the base for process-model risks, where each column of the risk arrays is one Monte
 * Carlo sample. For each sample, a model is drawn from a weighted mixture, its parameters are
 * drawn from that model's normal distribution, and a latency start and a transfer weight are
 * drawn. GenerateRisks combines these with each organ's model baseline and excess from
 * RiskModelBaseExcess into the inherited excess array. Subclasses must set cumweights, means,
 * covms and the three lag fields before GenerateRisks runs.
 */
using System;
using System.Collections.Generic;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;

namespace PASSOS
{
    public abstract class DiseaseRiskProzes : DiseaseRisk
    {
        /// <summary>
        /// Cumulative mixture weights, one per model: entry k is the upper bound of model k's
        /// share, and the last entry is the total. means and covms hold each model's parameter
        /// means and covariance in the same order.
        /// </summary>
        protected List<double> cumweights;
        protected List<double[]> means;
        protected List<double[,]> covms;

        /// <summary>
        /// The latency start is drawn uniformly between lagt0Min and lagt0Max; lagTau sets the
        /// steepness through the exponent 1/lagTau.
        /// </summary>
        protected double lagt0Min;
        protected double lagt0Max;
        protected double lagTau;

        /// <summary>
        /// Main option to change when different process model is to be used.
        /// Implement after inheriting from this class.
        /// 
        /// Basically, defines the link functions between dosimetry and RERR and ERR for 
        /// the model in question.
        /// </summary>
        protected abstract void RiskModelBaseExcess(
            int[] modelNo, 
            double[,] beta,
            Organs org,
            out double[,] modelBase,
            out double[,] modelExcess
            );
        public DiseaseRiskProzes(Patient pat, OrganDoses od, BaselineRisks br,
            Organs[] orgs, string[] baseDiseaseICDs) 
            : base(pat, od, br, orgs, baseDiseaseICDs)
        {
        }
        protected void GenerateRisks()
        {
            excess = new double[
                baseline.GetLength(0),
                baseline.GetLength(1)];
            int[] modelNo;
            double[,] saBeta;
            SampleBeta(out modelNo, out saBeta);
            double[] lagBeta = SampleLagT0();
            double[] tranSel = SampleTransferSelector();

            // Each listed organ adds its own contribution to excess; lung organs count with half
            // the time at risk.
            for (int i = 0; i < organList.Length; ++i)
            {
                double[,] base_i = baselineRisks.Baseline(diseaseList[i]);
                double timeAtRisk = 1.0;
                double[,] model_i_B, model_i;

                if (organList[i] == Organs.Lung_left || organList[i] == Organs.Lung_right)
                {
                    timeAtRisk = 0.5;
                }
                
                RiskModelBaseExcess(
                    modelNo,
                    saBeta,
                    organList[i],
                    out model_i_B,
                    out model_i);

                for (int dist = 0; dist < excess.GetLength(0); ++dist)
                {
                    for (int sample = 0; sample < baseline.GetLength(1); ++sample)
                    {
                        // A NaN model baseline is replaced by the real baseline times 3^u with u
                        // in [−1, 1), a factor between 1/3 and 3.
                        if (Double.IsNaN(model_i_B[dist, sample]))
                        {
                            //Substitute for NaNs
                            model_i_B[dist, sample] = Math.Pow(3.0, 2.0 * rand.NextDouble() - 1) * baseline[dist, sample];
                        }
                        if (organList[i] == Organs.Stomach)
                        {
                            tranSel[sample] = 1;
                        }
                        // Transfer weight t mixes two forms: t = 0 keeps the model excess as is,
                        // and t = 1 rescales it by baseline over model baseline; stomach uses t =
                        // 1. The result is scaled by the lag curve, the time at risk and this
                        // disease's share base_i/baseline.
                        excess[dist, sample] += LagModel(lagBeta[sample], dist)
                            * (model_i[dist, sample] * (1 - tranSel[sample] + baseline[dist, sample] / model_i_B[dist, sample] * tranSel[sample]))
                            * timeAtRisk * base_i[dist, sample] / baseline[dist, sample];
                    }
                }
            }
        }

        protected virtual double LagModel(double lagBeta, double timeSinceExposure)
        {
            // At time 0 the ratio is infinite and the weight is 0; at time lagBeta the weight is
            // 0.5. With lagTau 0.16 and lagBeta 3.5, time 3 gives about 0.28.
            return 1.0 / (1.0 + Math.Pow(lagBeta / timeSinceExposure, 1 / lagTau));
        }
        protected virtual void SampleBeta(out int[] modelNo, out double[,] saBeta)
        {
            // saBeta gets as many rows as the largest model, so models with fewer parameters leave
            // their extra rows at zero.
            modelNo = new int[baseline.GetLength(1)];
            //We want all parameters as used in the modeling, so we can use them in invariance models.
            int maxLength = 0;
            for (int i = 0; i < means.Count; ++i)
            {
                if (means[i].Length > maxLength)
                {
                    maxLength = means[i].Length;
                }
            }

            saBeta = new double[maxLength, baseline.GetLength(1)];

            ContinuousUniform cu = new ContinuousUniform(0.0,
                cumweights[cumweights.Count-1],
                rand);
            List<MatrixNormal> matModel = 
                new List<MatrixNormal>();
            List<bool[]> trivialCoordinates = new List<bool[]>();
            Matrix<double> matEye = Matrix<double>.Build.DenseIdentity(1);


            for (int i = 0; i < cumweights.Count; i++)
            {
                Matrix<double> meanModel = Matrix<double>.Build.DenseOfColumnArrays(
                    new double[][] { means[i] }
                    );
                Matrix<double> covModel = Matrix<double>.Build.DenseOfArray(covms[i]);
                trivialCoordinates.Add(new bool[means[i].Length]);
                // Coordinates whose covariance row is all zero are fixed at their mean and removed
                // before the MatrixNormal is built, so the covariance handed on has no all-zero
                // rows.
                for (int j = 0; j < meanModel.RowCount; j++)
                {
                    if (covModel.Row(j).L1Norm() == 0)
                    {
                        trivialCoordinates[i][j] = true;
                    }
                    else
                    {
                        trivialCoordinates[i][j] = false;
                    }
                }
                // Rows are removed from the end so that earlier indices stay valid.
                for (int j = meanModel.RowCount - 1; j >= 0; j--)
                {
                    if (trivialCoordinates[i][j])
                    {
                        meanModel = meanModel.RemoveRow(j);
                        covModel = covModel.RemoveRow(j);
                        covModel = covModel.RemoveColumn(j);
                    }
                }

                matModel.Add(
                    new MatrixNormal(meanModel, covModel, matEye, rand));
            }

            for (int i = 0; i < saBeta.GetLength(1); ++i)
            {
                double modelTr = cu.Sample();
                modelNo[i] = 0;
                // Finds the model whose cumulative band contains the draw. With cumweights (0.3,
                // 0.7, 1.0), a draw of 0.5 gives model 1 and a draw of 0.2 gives model 0.
                for (int j = cumweights.Count - 2; j >= 0; j--)
                {
                    if (modelTr >= cumweights[j])
                    {
                        modelNo[i] = j + 1;
                        break;
                    }
                }
                Matrix<double> modelSample = matModel[modelNo[i]].Sample();
                int idxSkip = 0;
                // Fixed coordinates take their mean; the rest take the sampled values in order,
                // with idxSkip tracking the position in the reduced sample.
                for (int j = 0; j < means[modelNo[i]].Length; j++)
                {
                    if (trivialCoordinates[modelNo[i]][j])
                    {
                        saBeta[j, i] = means[modelNo[i]][j];
                    }
                    else
                    {
                        saBeta[j, i] = modelSample[idxSkip, 0];
                        idxSkip++;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one latency start per sample column, uniform in the subclass's lag range.
        /// </summary>
        protected virtual double[] SampleLagT0()
        {
            double[] lagT0 = new double[baseline.GetLength(1)];
            ContinuousUniform cu = new ContinuousUniform(lagt0Min, lagt0Max, rand);
            for (int i = 0; i < lagT0.Length; i++)
            {
                lagT0[i] = cu.Sample();
            }
            return lagT0;
        }
        /// <summary>
        /// Draws one transfer weight per sample, uniform in [0, 1), from the shared generator.
        /// </summary>
        protected virtual double[] SampleTransferSelector()
        {
            double[] tranSel = new double[baseline.GetLength(1)];
            for (int i = 0; i < tranSel.Length; i++)
            {
                tranSel[i] = rand.NextDouble();
            }
            return tranSel;
        }
    }
}
