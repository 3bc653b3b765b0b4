/*
 * Configures left and right lung cancer for the ERR cancer base. Each class lists its lung twice
 * to match ICD codes C33 and C34, with a log-scale centre of log(1.16) and a spread of
 * log(1.2095…)/(2·1.96).
 */
using System;
using MathNet.Numerics.Distributions;

namespace PASSOS
{
    class DiseaseRiskPASSOShighLungLeft: DiseaseRiskCancerERR 
    {
        public DiseaseRiskPASSOShighLungLeft(Patient pat, OrganDoses od, BaselineRisks br) : 
            base(pat, od, br,
                new Organs[] { Organs.Lung_left, Organs.Lung_left },
                new string[] { "C33", "C34" },
                Math.Log(1.16),
                Math.Log(1.2095238095238094) / 2.0 / 1.96)
        {
        }
    }

    /// <summary>
    /// Same settings as the left lung, applied to the right lung.
    /// </summary>
    class DiseaseRiskPASSOShighLungRight : DiseaseRiskCancerERR
    {
        public DiseaseRiskPASSOShighLungRight(Patient pat, OrganDoses od, BaselineRisks br) : 
            base(pat, od, br,
                new Organs[] { Organs.Lung_right, Organs.Lung_right },
                new string[] { "C33", "C34" },
                Math.Log(1.16),
                Math.Log(1.2095238095238094) / 2.0 / 1.96)
        {
        }
    }
}
