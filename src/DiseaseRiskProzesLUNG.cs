namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for lung cancer (C33, C34) on the left lung dose, the low-dose
    /// model of the combined left lung risk.
    /// </summary>
    public class DiseaseRiskProzesLUNGLeft : DiseaseRiskProzesFlatLiner
    {
        public DiseaseRiskProzesLUNGLeft(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Lung_left, Organs.Lung_left },
            new string[] { "C33", "C34" },
            2.3, 4, 0, 0.6, 7)
        {
        }
    }

    /// <summary>
    /// Same as the left lung, but on the right lung dose.
    /// </summary>
    public class DiseaseRiskProzesLUNGRight : DiseaseRiskProzesFlatLiner
    {
        public DiseaseRiskProzesLUNGRight(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Lung_right, Organs.Lung_right },
            new string[] { "C33", "C34" },
            2.3, 4, 0, 0.6, 7)
        {
        }
    }
}
