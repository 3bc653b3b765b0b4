using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using Microsoft.VisualBasic.FileIO;

namespace PASSOS
{
    /// <summary>
    /// The main window's data context: the listed techniques and the dose input bound to the
    /// technique ComboBox and the boost CheckBox.
    /// </summary>
    public class UserDataContext
    {
        private const string techniqueFile = "data/Techniques.csv";

        public UserDataContext()
        {
            UserDoseInput = new UserDoseInput();
            TechniqueOC = ReadInTechniques(false);
            // An empty list leaves no technique selected, which CheckConsistency reports.
            if (TechniqueOC.Count > 0)
            {
                UserDoseInput.Technique = TechniqueOC[0];
                UserDoseInput.Boost = TechniqueOC[0].Boost;
            }
        }

        public ObservableCollection<Technique> TechniqueOC { get; set; }

        public UserDoseInput UserDoseInput { get; set; }

        /// <summary>
        /// Reads data/Techniques.csv, one technique a line with the constructor's arguments in
        /// order. With all false only the listed techniques are kept.
        /// </summary>
        public static ObservableCollection<Technique> ReadInTechniques(bool all)
        {
            ObservableCollection<Technique> techniques = new ObservableCollection<Technique>();
            using (TextFieldParser parser = new TextFieldParser(techniqueFile))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(";");

                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();
                    Technique technique;
                    try
                    {
                        technique = new Technique(fields[0], fields[1], Convert.ToDouble(fields[2], CultureInfo.InvariantCulture),
                            Convert.ToBoolean(fields[3]), Convert.ToBoolean(fields[4]), fields[5],
                            Convert.ToBoolean(fields[6]), Convert.ToBoolean(fields[7]),
                            Convert.ToDouble(fields[8], CultureInfo.InvariantCulture), Convert.ToDouble(fields[9], CultureInfo.InvariantCulture),
                            Convert.ToDouble(fields[10], CultureInfo.InvariantCulture), Convert.ToDouble(fields[11], CultureInfo.InvariantCulture));
                    }
                    catch (FormatException)
                    {
                        throw new ArgumentException("Could not convert the technique " + fields[0] + " in " + techniqueFile + ".",
                            "UserDataContext.ReadInTechniques()");
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new ArgumentException("The technique " + fields[0] + " in " + techniqueFile + " does not have 12 fields.",
                            "UserDataContext.ReadInTechniques()");
                    }

                    if (all || technique.Listed)
                    {
                        techniques.Add(technique);
                    }
                }
            }
            return techniques;
        }

        /// <summary>
        /// Writes the whole list back to data/Techniques.csv in the format ReadInTechniques reads.
        /// </summary>
        public static void WriteTechniques(ObservableCollection<Technique> techniques)
        {
            using (StreamWriter writer = new StreamWriter(techniqueFile))
            {
                foreach (Technique t in techniques)
                {
                    writer.WriteLine(string.Join(";", t.Name, t.BaseTechnique,
                        t.PrescribedDoseRatio.ToString(CultureInfo.InvariantCulture), t.Boost, t.BoostOptional, t.Description,
                        t.Listed, t.Editable,
                        t.HeartDoseFactor.ToString(CultureInfo.InvariantCulture), t.IpsiLungDoseFactor.ToString(CultureInfo.InvariantCulture),
                        t.ContrLungDoseFactor.ToString(CultureInfo.InvariantCulture), t.ContrBreastDoseFactor.ToString(CultureInfo.InvariantCulture)));
                }
            }
        }
    }

    /// <summary>
    /// The dose-relevant input of the main window. Technique raises PropertyChanged, because
    /// MainWindow.TechConf_Click sets it in code and the ComboBox must follow.
    /// </summary>
    public class UserDoseInput : INotifyPropertyChanged
    {
        private Technique technique;

        public event PropertyChangedEventHandler PropertyChanged;

        public int SampleSize { get; set; }

        public int MHD { get; set; }

        public int CLD { get; set; }

        public int MBD { get; set; }

        public int MLW { get; set; }

        public bool Left { get; set; }

        public bool Boost { get; set; }

        public Quadrants Quadrant { get; set; }

        public Technique Technique
        {
            get
            {
                return technique;
            }
            set
            {
                technique = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Technique)));
            }
        }

        /// <summary>
        /// Shows a warning and returns false when no technique is selected, the sample size is
        /// below 1, or the boost differs from a technique whose boost is not optional.
        /// </summary>
        public bool CheckConsistency()
        {
            if (Technique == null)
            {
                MessageBox.Show("Please select a technique.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (SampleSize < 1)
            {
                MessageBox.Show("Sample size is " + SampleSize + " but needs to be at least 1", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (Boost != Technique.Boost && !Technique.BoostOptional)
            {
                string boost = Technique.Boost ? "with" : "without";
                MessageBox.Show("Technique " + Technique.Name + " is only given " + boost + " boost.", "Input Failure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
    }
}
