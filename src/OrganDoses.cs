using System;
using System.Collections.Generic;
using System.Linq;

namespace PASSOS
{
    // This class describes the Dose Volume Histograms for a Patient
    // hooked up with a patient - it enables this dose to the composite
    // graphical representations f the boxplots with different organs
    public class OrganDoses
    {
        //dvh stands for Dose Volume Histogram
        //in the first part of a matrix the Quantile index runs from 0 to number quantiles - 1
        //in the second part the sample index runs from 0 to sample number
        /// <summary>
        /// The actual matrices containing the Mean values and dose/volume percentiles
        /// for all organs. As first index it contains the dose/volume percentile
        /// runs from 0 to number of percentiles (typically 100), and the second index 
        /// the sample number (10000 by default).
        /// As key the organ is chosen.
        /// </summary>
        protected Dictionary<Organs, double[,]> dvh;

        //this static protected random object allows the derivatives to Access the same random number
        //generator and avoid standard or any bias
        /// <summary>
        /// This is the global random number generator, which can be used to produce the
        /// DVH matrices above. Using the static random number leads to the creation of independant pseudo
        /// random numbers. This avoids timer related creation of the same random number
        /// for all the DvH containing classes, as quasi-random behaviour can be acchived
        /// </summary>
        protected static Random rand;

        // Deafult Constructor called by derivatives and constructors with involvement of input file reading
        public OrganDoses()
        {
            // This runs before every derived constructor body, so each derived object starts with
            // an empty dvh. Every construction also replaces the static generator shared by all
            // instances. On .NET Framework a parameterless Random is seeded from the system tick
            // count.
            dvh = new Dictionary<Organs, double[,]>();

            // Creating the quasi-rendom number generator as static member of the class
            // OrganDoses
            rand = new Random();
        }

        // Copy Constructor for better programming
        public OrganDoses(OrganDoses ods)
        {
            // The dictionary is new, but the DVH arrays are the same objects as in ods, so writing
            // into one shows in both.
            dvh = new Dictionary<Organs, double[,]>(ods.dvh);
            // The shared generator is replaced here as well.
            rand = new Random();
        }

        // This method returns the Dose Volume Histograms of
        // a speiciefed organ.
        public double[,] DVH(Organs org)
        {
            double[,] retVal;
            // Every accessor below goes through here, so an organ without a DVH throws
            // ArgumentException instead of returning null.
            if (!dvh.TryGetValue(org, out retVal))
            {
                throw new ArgumentException("There is no DVH for the organ "
                    + org.ToString(), "OrganDosesCommon.DVH()");
            }
            else
            {
                return retVal;
            }
        }

        // This method gets a list of all organs included in the DVH 
        // of this sability to deliver any organ data to treatment plans
        public List<Organs> OrgansIncluded()
        {
            return dvh.Keys.ToList();
        }

        // This method adds a new organ to the available organ dose lists
        // it returns false if the organ dose is already present, else it 
        // adds it to the OrganDose
        public bool AddOrganDose(Organs org , double[,] orgDVH)
        {
            // return false if the organ is already available
            if (dvh.ContainsKey(org))
            {
                // A duplicate is reported by the return value, not by an exception. The array is
                // stored by reference, not copied.
                return false;
            }
            else
            {
                // ELse car the organ to the organ list and return true
                dvh.Add(org , orgDVH);
                return true;
            }
        }

        // This method removes an organ from the list of available organ doses
        // I does not write an exception if the organ is not available, as I
        // only want to use it in this software
        public bool RemoveOrganDose(Organs org)
        {
            // Returns false instead of throwing when the organ is absent.
            if (dvh.ContainsKey(org))
            {
                dvh.Remove(org);
                return true;
            }
            else
            {
                return false;
            }
        }

        // This is a public method to give the relevant subclasses like box Plot or Organ Dose
        // Charts an idea of the number of samples in the dose volume histogram.
        public int NSamples(Organs org)
        {
            double[,] dvh_org = DVH(org);
            return dvh_org.GetLength(1);
        }

        // This is another simple public method to give the box plot and DVH charts
        // an idea of the number of Quantile means included in the dose volume
        // histogram for a specified organ.
        public int NQuantileMeans(Organs org)
        {
            double[,] dvh_org = DVH(org);
            // This is the number of intervals between neighbouring quantiles, so 101 rows give
            // 100.
            return dvh_org.GetLength(0) - 1;
        }

        // The method to ask for the quantile-column-length
        public int Length(Organs org)
        {
            double[,] dvh_org = DVH(org);
            return dvh_org.GetLength(0);
        }

        // This method returns the percentiles for the Records of
        // the Dose-Volume-Histogram
        public double[] Quantiles(Organs org, int sample)
        {
            double[,] dvh_org = DVH(org);
            double[] retVal = new double[dvh_org.GetLength(0)];
            for (int index = 0; index < retVal.Length; index++)
            {
                // sample must be a valid column index, otherwise IndexOutOfRangeException is
                // thrown.
                retVal[index] = dvh_org[index, sample];
            }
            return retVal;
        }

        // This method is the method to return the mean values between
        // the percentiles.
        public double[] QuantileMeans(Organs org, int sample)
        {
            double[,] dvh_org = DVH(org);

            // n rows give n - 1 midpoints. A single row has no interval, so its only value is
            // returned.
            if (dvh_org.GetLength(0) > 1)
            {
                double[] retVal = new double[dvh_org.GetLength(0) - 1];
                for (int index = 0; index < retVal.Length; index++)
                {
                    retVal[index] = 0.5 * (dvh_org[index, sample] + dvh_org[index + 1, sample]);
                }
                return retVal;
            }
            else
            {
                return new double[1] { dvh_org[0, sample] };
            }
        }

        // This method returns the Medians of the percentiles for all
        // Samples of the Dose-Volume-Histogram.
        public double[] Medians(Organs org)
        {
            double[,] dvh_org = DVH(org);
            int quantlength = dvh_org.GetLength(0);
            int smplsize = dvh_org.GetLength(1);
            // The median is taken over the quantile rows. 101 rows give row 50, and an even count
            // such as 100 averages rows 49 and 50.
            if (quantlength % 2 == 1)
            {
                int index = (quantlength - 1) / 2;
                double[] retVal = new double[smplsize];
                for (int index2 = 0; index2 < smplsize; index2++)
                {
                    retVal[index2] = dvh_org[index, index2];
                }
                return retVal;
            }
            else
            {
                int index = quantlength / 2;
                double[] retVal = new double[smplsize];
                for (int index2 = 0; index2 < smplsize; index2++)
                {
                    retVal[index2] = 0.5 * (dvh_org[index - 1, index2] + dvh_org[index, index2]);
                }
                return retVal;
            }
        }

        // This method returns the median of the percentile specified for one sample
        public double Median(Organs org, int sample)
        {
            double[,] dvh_org = DVH(org);
            int quantlength = dvh_org.GetLength(0);
            if (quantlength % 2 == 1)
            {
                int index = (quantlength - 1) / 2;
                return dvh_org[index, sample];
            }
            else
            {
                int index = quantlength / 2;
                return 0.5 * (dvh_org[index - 1, sample] + dvh_org[index, sample]);
            }
        }
        // This method returns the mean values between the percentiles for all samples
        public double[] Means(Organs org)
        {
            double[,] dvh_org = DVH(org);
            int quantlength = dvh_org.GetLength(0);
            int smplsize = dvh_org.GetLength(1);
            double[] retVal = new double[smplsize];
            // With one row the DVH is a single value per sample, which is also its mean.
            if (quantlength == 1)
            {
                for (int index2 = 0; index2 < smplsize; index2++)
                {
                    retVal[index2] = dvh_org[0, index2];
                }
                return retVal;
            }
            for (int index2 = 0; index2 < smplsize; index2++)
            {
                for (int index = 0; index < quantlength; index++)
                {
                    retVal[index2] += dvh_org[index, index2];
                }
                // Trapezoid rule over equally spaced quantiles: the full sum minus half of both
                // end rows, divided by the n - 1 intervals. For example, rows 0, 2 and 4 give (6 -
                // 2) / 2 = 2.
                retVal[index2] -= (0.5 * (dvh_org[0, index2] + dvh_org[quantlength - 1, index2]));
                retVal[index2] /= quantlength - 1;
            }
            return retVal;
        }

        // This method returns the mean values between the percentiles of one specific
        // sample for the dose-volume-histogram.
        public double Mean(Organs org, int sample)
        {
            double[,] dvh_org = DVH(org);
            int quantlength = dvh_org.GetLength(0);
            double retVal = 0;

            if (quantlength == 1)
            {
                return dvh_org[0, sample];
            }

            for (int index = 0; index < quantlength; index++)
            {
                retVal += dvh_org[index, sample];
            }
            // The same trapezoid rule as Means, for one sample.
            retVal -= (0.5 * (dvh_org[0, sample] + dvh_org[quantlength - 1, sample]));
            retVal /= quantlength - 1;

            return retVal;
        }

        //in this method the mean Dose in the dose range symbolized by the two variables lowDose, highDose
        //high dose
        public double MeanInRange(Organs org, int sample, double lowDose, double highDose)
        {
            double[,] dvh_org = DVH(org);
            int quantlength = dvh_org.GetLength(0);
            // A single row counts when it lies within the bounds inclusive. With several rows,
            // only values strictly between the bounds count in full, and a value equal to both
            // bounds counts half.
            if (quantlength == 1)
            {
                if (lowDose <= dvh_org[0, sample] && dvh_org[0, sample] <= highDose)
                {
                    return dvh_org[0, sample];
                }
                else
                {
                    return 0.0;
                }
            }
            double retVal = 0;
            for (int index = 0; index < quantlength; index++)
            {
                if (lowDose < dvh_org[index, sample] && dvh_org[index, sample] < highDose)
                {
                    retVal += dvh_org[index, sample];
                }
                else if (lowDose == dvh_org[index, sample] && dvh_org[index, sample] == highDose)
                {
                    retVal += 0.5 * dvh_org[index, sample];
                }
            }
            if (lowDose < dvh_org[0, sample] && dvh_org[0, sample] < highDose)
            {
                retVal -= 0.5 * dvh_org[0, sample];
            }
            if (lowDose < dvh_org[quantlength - 1, sample] && dvh_org[quantlength - 1, sample] < highDose)
            {
                retVal -= 0.5 * dvh_org[quantlength - 1, sample];
            }
            // Divided by the n - 1 intervals, as in Mean.
            retVal /= quantlength - 1;

            return retVal;
        }

        // This method returns the mean volume fraction that lies between two certain dose values
        // described und the variables lowDose, highDose
        public double VolInRange(Organs org, int sample, double lowDose, double highDose)
        {
            double[,] dvh_org = DVH(org);
            int quantlength = dvh_org.GetLength(0);
            // The bounds follow the same rules as MeanInRange, but each counted row adds 1 instead
            // of its dose.
            if (quantlength == 1)
            {
                if (lowDose <= dvh_org[0, sample] && dvh_org[0, sample] <= highDose)
                {
                    return 1;
                }
                else
                {
                    return 0.0;
                }
            }
            double retVal = 0;
            for (int index = 0; index < quantlength; index++)
            {
                if (lowDose < dvh_org[index, sample] && dvh_org[index, sample] < highDose)
                {
                    retVal += 1;
                }
                else if (lowDose == dvh_org[index, sample] && dvh_org[index, sample] == highDose)
                {
                    retVal += 0.5;
                }
            }
            if (lowDose < dvh_org[0, sample] && dvh_org[0, sample] < highDose)
            {
                retVal -= 0.5;
            }
            if (lowDose < dvh_org[quantlength - 1, sample] && dvh_org[quantlength - 1, sample] < highDose)
            {
                retVal -= 0.5;
            }
            // The count is turned into a fraction of the n - 1 intervals.
            retVal /= quantlength - 1;

            return retVal;
        }
    }

    // the OrganDosesFromFile uses an anatomy depedent and independent organ doses, where
    // available and uses these data
    internal class OrganDosesFromFile : OrganDoses
    {
        // Constructorof the dervied class OrganDosesFromFile, setting up the package
        public OrganDosesFromFile(UserDoseInput udinp)
        {
            // The four sources are merged in this order. An organ delivered by two of them makes
            // AddOrganDose return false and this constructor throw, so their organ sets must not
            // overlap.
            OrganDoses patientod = new OrganDosesPersonalized(udinp);

            // Get the Dose Volume Histograms from the file and store
            // it in the OrganDose module
            foreach (Organs org in patientod.OrgansIncluded())
            {
                if (!this.AddOrganDose(org, patientod.DVH(org)))
                {
                    throw new ArgumentException("Could not add OrganDose for " + org.ToString(),
                                                "OrganDosesFromFile()");
                }
            }

            // Each source construction runs the base constructor again and replaces the shared
            // generator.
            patientod = new OrganDoses100(udinp);

            // Get the Dose Volume Histograms from the file and store
            // it in the OrganDose Module
            foreach (Organs org in patientod.OrgansIncluded())
            {
                if (!this.AddOrganDose(org, patientod.DVH(org)))
                {
                    throw new ArgumentException("Could not add OrganDose for " + org.ToString(),
                                                "OrganDosesFromFile()");
                }
            }

            patientod = new OrganDosesBoneMarrow(udinp);

            // Get the Dose Volume Histograms from the file and store
            // it in the OrganDose Module
            foreach (Organs org in patientod.OrgansIncluded())
            {
                if (!this.AddOrganDose(org, patientod.DVH(org)))
                {
                    throw new ArgumentException("Could not add OrganDose for " + org.ToString(),
                                                "OrganDosesFromFile()");
                }
            }

            patientod = new OrganDosesMeanOnly(udinp);

            // Get the Dose Volume Histograms from the file and store
            // it in the OrganDose Module
            foreach (Organs org in patientod.OrgansIncluded())
            {
                if (!this.AddOrganDose(org, patientod.DVH(org)))
                {
                    throw new ArgumentException("Could not add OrganDose for " + org.ToString(),
                                                "OrganDosesFromFile()");
                }
            }
        }
    }
}
