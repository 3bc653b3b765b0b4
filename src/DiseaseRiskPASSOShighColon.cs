/*
 * Configures colon cancer (ICD C18) for the ERR cancer base, with a log-scale centre of log(1.05)
 * and a spread of log(1.2688…)/(2·1.96).
 */
using System;
using MathNet.Numerics.Distributions;

namespace PASSOS
{
    class DiseaseRiskPASSOShighColon : DiseaseRiskCancerERR
    {
        public DiseaseRiskPASSOShighColon(Patient pat, OrganDoses od, BaselineRisks br) : 
            base(pat, od, br,
                new Organs[] { Organs.Colon },
                new string[] { "C18" },
                Math.Log(1.05),
                Math.Log(1.268817204301075)/2.0/1.96)
        {
        }
    }
}
