namespace PASSOS
{
    /// <summary>
    /// Organs with a dose estimate. Heart comes first: the high-dose CVD model passes
    /// new Organs[5], whose default values are all Heart. The data readers match these names
    /// with Enum.TryParse, so they must be spelt as in the files under data.
    /// </summary>
    public enum Organs
    {
        Heart,
        Lung_left,
        Lung_right,
        Breast_contra,
        RBM,
        Zero_Dose,
        Stomach,
        Colon,
        Head,
        Brain,
        Spinal_Cord,
        Uterus,
        Ovaries,
        Bladder,
        Kidneys,
        Thyroid,
        Oesophagus,
        Liver,
        Pancreas
    }

    /// <summary>
    /// BaselineRisks indexes its six smoking relative risks with (int)Smoking, so the order
    /// must stay.
    /// </summary>
    public enum SmokingHabits
    {
        nonsmoker,
        exsmoker,
        less10,
        less20,
        less30,
        more30
    }

    /// <summary>
    /// None is the stage of a new Patient. BaselineRisks.BuildSurvival turns the name into the
    /// key of the survival table ("p" + name with "p" turned into "+").
    /// </summary>
    public enum TNMs
    {
        None,
        T1N0M0,
        T2N0M0,
        T3N0M0,
        T4N0M0,
        T1NpM0,
        T2NpM0,
        T3NpM0,
        T4NpM0,
        TXNXMp
    }

    /// <summary>
    /// Tumour position in the breast: central, upper/lower and inner/outer quadrant.
    /// </summary>
    public enum Quadrants
    {
        Central,
        UIQ,
        LIQ,
        UOQ,
        LOQ
    }
}
