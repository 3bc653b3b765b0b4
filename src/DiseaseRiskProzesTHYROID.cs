namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for thyroid cancer (C73).
    /// </summary>
    public class DiseaseRiskProzesTHYROID : DiseaseRiskProzesFlatLiner
    {
        public DiseaseRiskProzesTHYROID(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Thyroid },
            new string[] { "C73" },
            0.4, 0.5, -0.2, 0.5, 1)
        {
        }
    }
}
