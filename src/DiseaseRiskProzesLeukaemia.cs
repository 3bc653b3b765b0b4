/*
 * Sets the leukaemia latency: start uniform in 1.25..1.75 and steepness 0.1305, giving a lag
 * exponent of about 7.66.
 */
namespace PASSOS
{
    public abstract class DiseaseRiskProzesLeukaemia : DiseaseRiskProzes
    {
        public DiseaseRiskProzesLeukaemia(Patient pat, OrganDoses od, BaselineRisks br,
            Organs[] orgs, string[] baseDiseaseICDs)
            : base(pat, od, br, orgs,baseDiseaseICDs)
        {
            lagt0Min = 1.25;
            lagt0Max = 1.75;
            lagTau = 0.1305;
        }
    }
}
