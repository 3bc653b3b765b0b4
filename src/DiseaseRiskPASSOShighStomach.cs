/*
 * Configures stomach cancer (ICD C16) for the ERR cancer base, with a log-scale centre of
 * log(1.11) and a spread of log(1.1442…)/(2·1.96).
 */
using System;
using MathNet.Numerics.Distributions;

namespace PASSOS
{
    class DiseaseRiskPASSOShighStomach : DiseaseRiskCancerERR
    {
        public DiseaseRiskPASSOShighStomach(Patient pat, OrganDoses od, BaselineRisks br) : 
            base(pat, od, br,
                new Organs[] { Organs.Stomach },
                new string[] { "C16"},
                Math.Log(1.11),
                Math.Log(1.1442307692307692)/2.0/1.96)
        {
        }
    }
}
