namespace PASSOS
{
    /// <summary>
    ///  Directly user defined elements.
    /// </summary>
    public class Patient
    {    
            // Thins are here mostly for convenience, it's being passes to Baseline Risks.
            public Patient()
            {
                // Age 0 lies outside the 20-80 range that ReadInput accepts.
                this.Age = 0;
                this.Smoking = SmokingHabits.nonsmoker;
            }

            /// <summary>
            /// Copies every property the class has.
            /// </summary>
            public Patient(Patient previousPatient)
            {
                this.Age = previousPatient.Age;
                this.Smoking = previousPatient.Smoking;
                this.TNM = previousPatient.TNM;
            }
            public int Age { get; set; }

            public SmokingHabits Smoking { get; set; }

            public TNMs TNM { get; set; }

        
    }
}
