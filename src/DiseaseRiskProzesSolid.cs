/*
 * Sets the solid-cancer latency: start uniform in 3..4 and steepness 0.16, giving a lag exponent
 * of 6.25.
 */
namespace PASSOS
{
    public abstract class DiseaseRiskProzesSolid : DiseaseRiskProzes
    {
        public DiseaseRiskProzesSolid(Patient pat, OrganDoses od, BaselineRisks br,
            Organs[] orgs, string[] baseDiseaseICDs) 
            : base(pat, od, br, orgs, baseDiseaseICDs)
        {
            lagt0Min = 3.0;
            lagt0Max = 4.0;
            lagTau = 0.16;
        }
    }
}
