/*
 * Configures the contralateral breast (ICD C50) for the ERR cancer base, passing log(1.19) and a
 * spread of log(1.33…)/(2·1.96).
 */
using System;

namespace PASSOS
{
    class DiseaseRiskPASSOShighBreast : DiseaseRiskCancerERR
    {
        public DiseaseRiskPASSOShighBreast(Patient pat, OrganDoses od, BaselineRisks br) : 
            base(pat, od, br,
                new Organs[] { Organs.Breast_contra },
                new string[] { "C50" },
                Math.Log(1.19),
                Math.Log(1.3300970873786409)/2.0/1.96)
        {
        }
    }
}
