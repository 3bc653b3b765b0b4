namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for contralateral breast cancer (C50), the low-dose model of the
    /// combined contralateral breast risk.
    /// </summary>
    public class DiseaseRiskProzesBREAST : DiseaseRiskProzesFlatLiner
    {
        public DiseaseRiskProzesBREAST(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Breast_contra },
            new string[] { "C50" },
            3.4, 1, -0.3, 0.9, 9)
        {
        }
    }
}
