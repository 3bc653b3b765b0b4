/*
 * Builds a combined leukaemia risk by splitting the red bone marrow dose-volume data into a low
 * part and a high part. Four process models run on the low part and the high-dose leukaemia model
 * runs on the high part, and their excess risks are summed. The baseline comes from the high-dose
 * model alone. All the work happens in the constructor, which fills the inherited baseline and
 * excess arrays; the base receives empty organ and ICD lists.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Distributions;

namespace PASSOS
{
    class DiseaseRiskPASSOSCombinedLeukaemia : DiseaseRisk
    {
        public DiseaseRiskPASSOSCombinedLeukaemia(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br, new Organs[]{}, new string[]{})
        {
            ContinuousUniform cu = new ContinuousUniform(0.0, 1.0, rand);

            // Two dose sets built from od; only their RBM entry is replaced below, so the other
            // organs reach each model as given in od.
            OrganDoses lowDoses = new OrganDoses(od);
            OrganDoses highDoses = new OrganDoses(od);

            double[,] dvh = od.DVH(Organs.RBM);
            double[,] highDvh = new double[dvh.GetLength(0), dvh.GetLength(1)];
            double[,] lowDvh = new double[dvh.GetLength(0), dvh.GetLength(1)];
            // Each column gets its own random threshold tr in 0..1. An entry below tr goes to
            // lowDvh and any entry equal to or above tr goes to highDvh, leaving a zero in the
            // other array. Example: tr = 0.4 splits a column (0.2, 0.9) into low (0.2, 0) and high
            // (0, 0.9).
            for (int i = 0; i < dvh.GetLength(1); i++)
            {
                double tr = cu.Sample();
                for (int j = 0; j < dvh.GetLength(0); j++)
                    if (dvh[j, i] < tr)
                    {
                        lowDvh[j, i] = dvh[j, i];
                    }
                    else
                    {
                        highDvh[j, i] = dvh[j, i];
                    }
            }
            lowDoses.RemoveOrganDose(Organs.RBM);
            lowDoses.AddOrganDose(Organs.RBM, lowDvh);
            highDoses.RemoveOrganDose(Organs.RBM);
            highDoses.AddOrganDose(Organs.RBM, highDvh);

            DiseaseRiskProzesHEM1 hem1 = new DiseaseRiskProzesHEM1(pat, lowDoses, br);
            double[,] tHem1 = hem1.Risks().Excess();
            DiseaseRiskProzesHEM2 hem2 = new DiseaseRiskProzesHEM2(pat, lowDoses, br);
            double[,] tHem2 = hem2.Risks().Excess();
            DiseaseRiskProzesHEM3 hem3 = new DiseaseRiskProzesHEM3(pat, lowDoses, br);
            double[,] tHem3 = hem3.Risks().Excess();
            DiseaseRiskProzesHEM4 hem4 = new DiseaseRiskProzesHEM4(pat, lowDoses, br);
            double[,] tHem4 = hem4.Risks().Excess();
            DiseaseRiskPASSOShighLeukaemia drL = new DiseaseRiskPASSOShighLeukaemia(pat, highDoses, br);
            double[,] tHDLeukemiaB = drL.Risks().Baseline();
            double[,] tHDLeukemiaE = drL.Risks().Excess();


            // The check compares the total element counts of the five excess arrays and the
            // baseline; on a mismatch, construction stops with an ArgumentException.
            if (tHem1.Length  != tHDLeukemiaE.Length ||
                tHem2.Length != tHDLeukemiaE.Length ||
                tHem3.Length != tHDLeukemiaE.Length ||
                tHem4.Length != tHDLeukemiaE.Length ||
                tHDLeukemiaE.Length != tHDLeukemiaB.Length)
                throw new System.ArgumentException("RiskValues do not match.", "DiseaseRiskPASSOSCombinedLeukaemia()");

            baseline = new double[tHDLeukemiaB.GetLength(0), tHDLeukemiaB.GetLength(1)];
            excess = new double[tHDLeukemiaB.GetLength(0), tHDLeukemiaB.GetLength(1)];
            // Element by element, baseline is copied from the high-dose model, and excess is the
            // four low-dose process excesses plus the high-dose excess.
            for (int i = 0; i < tHDLeukemiaB.GetLength(0); i++)
            {
                for (int j = 0; j < tHDLeukemiaB.GetLength(1); j++)
                {
                    baseline[i, j] = tHDLeukemiaB[i, j];
                    excess[i, j] = tHem1[i, j] +
                        tHem2[i, j] +
                        tHem3[i, j] +
                        tHem4[i, j] +
                        tHDLeukemiaE[i, j];
                }
            }
        }
    }
}
