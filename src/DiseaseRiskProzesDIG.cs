namespace PASSOS
{
    /// <summary>
    /// Risks for an individual for oesophagus, liver and pancreas cancer (C15, C22, C25); organ
    /// order follows code order.
    /// </summary>
    public class DiseaseRiskProzesDIG : DiseaseRiskProzesFlatLiner
    {
        public DiseaseRiskProzesDIG(Patient pat, OrganDoses od, BaselineRisks br) : base(pat, od, br,
            new Organs[] { Organs.Oesophagus, Organs.Liver, Organs.Pancreas },
            new string[] { "C15", "C22", "C25" },
            1.5, 4, 0, 0.3, 3)
        {
        }
    }
}
