namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for colon cancer (C18), low-dose process model.
    /// </summary>
    public class DiseaseRiskProzesColon : DiseaseRiskProzesFlatLiner
    {
        public DiseaseRiskProzesColon(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Colon },
            new string[] { "C18" },
            2.1, 4, 0, 0.4, 5)
        {
        }
    }
}
