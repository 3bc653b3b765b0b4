namespace PASSOS
{
    /// <summary>
    /// A radiotherapy technique as stored in data/Techniques.csv. BaseTechnique names the rows
    /// the dose readers use, and the four factors calibrate the personalized doses.
    /// </summary>
    public class Technique
    {
        public Technique(string name, string baseTechnique, double prescribedDoseRatio, bool boost, bool boostOptional,
            string description, bool listed, bool editable,
            double heartDoseFactor, double ipsiLungDoseFactor, double contrLungDoseFactor, double contrBreastDoseFactor)
        {
            Name = name;
            BaseTechnique = baseTechnique;
            PrescribedDoseRatio = prescribedDoseRatio;
            Boost = boost;
            BoostOptional = boostOptional;
            Description = description;
            Listed = listed;
            Editable = editable;
            HeartDoseFactor = heartDoseFactor;
            IpsiLungDoseFactor = ipsiLungDoseFactor;
            ContrLungDoseFactor = contrLungDoseFactor;
            ContrBreastDoseFactor = contrBreastDoseFactor;
        }

        public string Name { get; }

        public string BaseTechnique { get; }

        public double PrescribedDoseRatio { get; }

        public bool Boost { get; }

        public bool BoostOptional { get; }

        /// <summary>
        /// Free text kept with the technique and written back with it.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Shown in the main window; the only value TechAddWindow changes in place.
        /// </summary>
        public bool Listed { get; set; }

        public bool Editable { get; }

        public double HeartDoseFactor { get; }

        public double IpsiLungDoseFactor { get; }

        public double ContrLungDoseFactor { get; }

        public double ContrBreastDoseFactor { get; }

        /// <summary>
        /// The main window's technique ComboBox has no DisplayMemberPath and shows this.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
