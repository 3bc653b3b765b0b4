namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for the remaining sites (C00-C14, C40-C49); the bone and soft tissue
    /// sites have no dose estimate and take Zero_Dose.
    /// </summary>
    public class DiseaseRiskProzesREM : DiseaseRiskProzesFlatLiner
    {
        public DiseaseRiskProzesREM(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Head, Organs.Zero_Dose },
            new string[] { "C00-C14", "C40-C49" },
            0.7, 3, 0, 0.3, 2)
        {
        }
    }
}
