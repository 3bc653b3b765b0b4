namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for stomach cancer (C16), low-dose process model.
    /// </summary>
    public class DiseaseRiskProzesStomach : DiseaseRiskProzesFlatLiner
    {
        public DiseaseRiskProzesStomach(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Stomach },
            new string[] { "C16" },
            0.9, 4, 0, 0.3, 5)
        {
        }
    }
}
