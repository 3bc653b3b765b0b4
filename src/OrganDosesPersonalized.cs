using System;
using System.Collections.Generic;
using System.Linq;

namespace PASSOS
{
    // This class takes as input an UserDoseInput object and associates a number of
    // organ doses to it. They cover the influence of anatomy, tumour position
    // and technique for the organs found in the data file.
    internal class OrganDosesPersonalized : OrganDoses
    {
        // In this dictionary we store the dmax/d0 values needed for calculating
        // the individual's dmax values for the model
        private Dictionary<Organs, double> dosemax;
        // In this matrix we store the matrices of beta-fits for each organ. The first
        // index represents the quantile index, the second one the parameter index,
        // 0 (constant), 1 (MHD), 2 (CLD), 3 (MLW), 4 (MBD), 5 (square), 6 (sine)
        private Dictionary<Organs, double[,]> beta;
        // In this matrix we store the matrices of covarival for the beta-fits
        // for each organ. it has the same layout as the betafits, even if this
        // means that they are not symmetric and even have the same diagonal
        // values mirrored accross the matrix diagonal.
        private Dictionary<Organs, double[,,]> covar;
        // In this matrix we store the sum-of-squared-estimate-dependent-errors
        // for a parameterfit to estimate the random variation of the fit as
        // described by the corvariance matrix. For each organ we have an array
        // with 101 entries as there are 101 quantiles to fit
        private Dictionary<Organs, double[]> ssedfe;

        // In this dictionary we store the actual t-value to be used for confidence
        // interval prediction calculation
        private Dictionary<Organs, double[]> tval;
        // constructor does datareadin and then generation of the dvh, which is stored
        // in the private matrix dvh from the base class


        public OrganDosesPersonalized(UserDoseInput udinp)
        {
            // all dictionaries are initialised, the dvh dictionary is initialised by
            // the normal empty constructor of the base class

            dosemax = new Dictionary<Organs, double>();
            beta = new Dictionary<Organs, double[,]>();
            covar = new Dictionary<Organs, double[,,]>();
            ssedfe = new Dictionary<Organs, double[]>();
            tval = new Dictionary<Organs, double[]>();

            // DataReadIn must run first, because GenerateDVHs builds one DVH for each key of
            // dosemax and would find none if the order were swapped. The base constructor has
            // already created dvh and replaced the shared random generator before this body runs.
            DataReadIn(udinp);
            GenerateDVHs(udinp);
        }

        #region dataread
        // This method reads in the relevant data from a file named: PersonalizedOrganDoses.csv
        // and extracts the relevant values
        private void DataReadIn(UserDoseInput udinp)
        {
            // This name, including the boost suffix added below, must match column B of the csv
            // exactly. A name with no match leaves every dictionary empty, and the object then has
            // no DVHs.
            string technique = udinp.Technique.BaseTechnique;

            // here we need to add the information on the boost to get the right technique
            if (udinp.Boost)
            {
                // Only this base technique gets the "_IMRT" suffix. Every other boosted technique
                // is looked up with "_Tangential".
                if (technique == "IMRTJalvavex")
                {
                    technique += "_IMRT";
                }
                else
                {
                    technique += "_Tangential";
                }
            }

            //we read in from a csv file similar to the structure of the already existing parameter files
            using (Microsoft.VisualBasic.FileIO.TextFieldParser parser
              = new Microsoft.VisualBasic.FileIO.TextFieldParser(@"data/PersonalizedOrganDoses.csv"))
            {
                parser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                parser.SetDelimiters(";");
                //the first line is a header and is skipped
                parser.ReadLine();

                // Starting at 101 makes the first line after the header be read as a block header.
                // Every block is one "Dmean" header line followed by exactly 101 quantile lines
                // "q0" to "q100". A block of any other length puts all later blocks out of step.
                int counter = 101;
                //now we read in the whole file - it should be self-organising because it is ordered by cancer side and name
                while (!parser.EndOfData)
                {
                    // After a rejected header the counter is 0, so this branch skips the next 101
                    // raw lines, which are the rest of that block, before the next header is
                    // parsed.
                    if (counter < 101)
                    {
                        counter++;
                        parser.ReadLine();
                        continue;
                    }
                    counter = 0;

                    string[] fields = parser.ReadFields();

                    Organs org;
                    // First value should be organ name. If the name can be parsed - this is the case
                    // for all relevant organs - then it starts
                    if (Enum.TryParse(fields[0], out org))
                    {
                        // A header with an organ name that does not parse, a wrong technique or a
                        // wrong side leaves counter at 0, which triggers the skip above.
                        string tech = fields[1];
                        // We only want the correct technique so we need to parse through to get the right ones
                        if (tech != technique)
                        {
                            continue;
                        }
                        //third value should be the cancer side
                        string side = fields[2];
                        // We only want the correct side so we need to parse through to get the right ones
                        if (side == "left" && !udinp.Left)
                        {
                            // A side value other than "left" or "right" passes both checks and is
                            // accepted for either patient side.
                            continue;
                        }
                        if (side == "right" && udinp.Left)
                        {
                            continue;
                        }
                        //fourth value should be dmax/d0
                        double dmfactor = 0;
                        try
                        {
                            dmfactor = Convert.ToDouble(fields[3]);
                        }
                        catch (FormatException)
                        {
                            throw new ArgumentException("Could not convert" + fields[3] + "to double.", "OrganDosesPersonalized.DataReadIn()");
                        }
                        catch (InvalidCastException)
                        {
                            throw new ArgumentException("Could not convert" + fields[3] + "to double.", "OrganDosesPersonalized.DataReadIn()");
                        }
                        // Now we know, it is the right set of data so we store dmax/d0 in the according
                        // dictionary
                        dosemax.Add(org, dmfactor);
                        // The next value should be the label Dmean
                        if (fields[4] != "Dmean")
                        {
                            throw new ArgumentException("In first line, column E for organ "
                            + org.ToString() + " in the file there was" + fields[4]
                            + " and not Dmean", "OrganDosesPersonalized.DataReadIn()");
                        }

                        // now we read in the 101 * 4 matrices and store them
                        double[,] tempbeta = new double[101, 7];
                        // One 7 x 7 covariance per quantile, in the same parameter order as beta.
                        double[,,] tempcovar = new double[101, 7, 7];
                        double[] tempssedfe = new double[101];
                        double[] temptval = new double[101];

                        // If the file ends before 101 rows, the loop stops and the remaining rows
                        // of the temp arrays stay zero without an error.
                        for (int q = 0; (!parser.EndOfData) & q < 101; q++)
                        {
                            // Row layout: columns 0-4 hold organ, technique, side, dmax/d0 and
                            // label; 5-11 hold the seven betas; 13 holds ssedfe; 17 holds the
                            // t-value; 18 onward hold the 49 covariance entries. Columns 12 and 14
                            // to 16 are not read.
                            fields = parser.ReadFields();
                            // this check assures, that all 101 entries correspond
                            // the data from the csv file should be already organised like that. Only if the values are different,
                            // an exception is thrown (the strings must be the same therefore)
                            bool equalcheck = true;
                            // if so this means the code assumes, the csv file is ordered, concerning the organ name
                            if (fields[0] != org.ToString())
                            {
                                equalcheck = false;
                            }
                            // ordered concerning technique
                            if (fields[1] != tech)
                            {
                                equalcheck = false;
                            }
                            // and ordered by cancer side correspondingly
                            if (fields[2] != side)
                            {
                                equalcheck = false;
                            }
                            // and dmax/d0
                            if (Convert.ToDouble(fields[3]) != dmfactor)
                            {
                                // Compared as parsed numbers, so "1.50" and "1.5" count as equal.
                                equalcheck = false;
                            }
                            // and each dose category
                            if (fields[4] != ("q" + q))
                            {
                                equalcheck = false;
                            }

                            // Any mismatch in organ, technique, side, dmax/d0 or label aborts the
                            // whole read-in instead of skipping the block.
                            if (!equalcheck)
                            {
                                throw new ArgumentException("For organ " + org.ToString() + " and modality " + tech +
                                    "there are no 101 quantiles which belong together.", "OrganDosesPersonalized.DataReadIn()");
                            }

                            // now we read in the actual values of the matrices
                            for (int p = 0; p < 7; p++)
                            {
                                // cycle over the 7 parameters
                                tempbeta[q, p] = Convert.ToDouble(fields[5 + p]);
                            }
                            // matrix with ssedfe
                            tempssedfe[q] = Convert.ToDouble(fields[5 + 8]);
                            // matrix with tval
                            temptval[q] = Convert.ToDouble(fields[5 + 8 + 4]);
                            // then the covariance matrix
                            for (int p = 0; p < 7; p++)
                            {
                                // Column 18 + p + 7 * r fills [p, r], so p runs fastest across the
                                // 49 entries; for example, p = 1, r = 2 is column 33.
                                for (int r = 0; r < 7; r++)
                                {
                                    // cycle over the 7 components of the fit
                                    tempcovar[q, p, r] = Convert.ToDouble(fields[5 + 8 + 5 + p + 7 * r]);
                                }
                            }
                        }
                        // in the end we can safely store tempbeta and tempcovar in the arrays
                        // for later use
                        beta.Add(org, tempbeta);
                        // All four dictionaries get the same keys as dosemax, and GenerateDVHs
                        // relies on that when it fetches them. A second matching block for the
                        // same organ makes Dictionary.Add throw.
                        covar.Add(org, tempcovar);
                        ssedfe.Add(org, tempssedfe);
                        tval.Add(org, temptval);
                        // now we can set the counter to counter to 101 (exit this loop) and search for the next organ
                        counter = 101;
                    }
                }
            }
        }
        #endregion dataread

        // This subprogram multiplies the beta-values with a user-specific vector:
        // Patient gets a vector with MHD, CLD, MLW, MBD and the quadrant factors as entries,
        // corresponding to his anatomy. The result is fed into a logistic function scaled
        // by dmax/d0 and the prescribed dose ratio to get the mean value of each quantile.
        // The spread of each quantile is calculated from the residual error and the
        // covariance matrix, then normally distributed samples are drawn.
        private void GenerateDVHs(UserDoseInput udinp)
        {
            // ratio of the prescribed dose of the technique
            double doseratio = udinp.Technique.PrescribedDoseRatio;

            // Only organs that had a matching block are keys here, so organs absent from the file
            // get no DVH from this class.
            foreach (Organs org in dosemax.Keys)
            {
                // getting the constant contribution from the technique,
                // the logarithm is needed because of substitution beta_0 -> beta_0 + log(a)
                double ta = 0;
                // ta shifts the logit by log(factor), which multiplies the odds exp(value) by the
                // factor. A factor of 1 gives ta = 0 and leaves the fit unchanged, and a factor of
                // 0 gives negative infinity and a mean dose of 0. Organs other than heart, lungs
                // and contralateral breast keep ta = 0.
                if (org == Organs.Heart)
                {
                    ta = Math.Log(udinp.Technique.HeartDoseFactor);
                }
                else if ((org == Organs.Lung_left && udinp.Left) || (org == Organs.Lung_right && !udinp.Left))
                {
                    // The ipsilateral lung is the lung on the treated side, as given by
                    // udinp.Left.
                    ta = Math.Log(udinp.Technique.IpsiLungDoseFactor);
                }
                else if ((org == Organs.Lung_left && !udinp.Left) || (org == Organs.Lung_right && udinp.Left))
                {
                    ta = Math.Log(udinp.Technique.ContrLungDoseFactor);
                }
                else if (org == Organs.Breast_contra)
                {
                    ta = Math.Log(udinp.Technique.ContrBreastDoseFactor);
                }

                // fetching the organ-specific data from the read-in (all 101 quantiles)
                double[,] mybeta;
                double[,,] mycovar;
                double[] myssedfe, myt;
                // A key of dosemax is present in all four dictionaries because they were filled
                // together.
                beta.TryGetValue(org, out mybeta);
                covar.TryGetValue(org, out mycovar);
                ssedfe.TryGetValue(org, out myssedfe);
                tval.TryGetValue(org, out myt);

                // Rows are the 101 quantiles, taken from the t-value array length, and columns are
                // the samples.
                double[,] orgdvh = new double[myt.Length, udinp.SampleSize];
                // Normal(Random) is the standard normal (mean 0, sd 1) and draws from the static
                // generator shared by all OrganDoses instances.
                var rnorm = new MathNet.Numerics.Distributions.Normal(rand);
                double[] meanVal = new double[myt.Length];
                double[] sigmaVal = new double[myt.Length];

                // sine and square factor for each contour design
                double square = 1, sin = 1;
                // These values enter the fit as covariates 5 and 6. A quadrant not listed here
                // keeps 1 and 1, the same as UOQ.
                switch (udinp.Quadrant)
                {
                    case Quadrants.Central:
                        square = 2;
                        sin = 2;
                        break;
                    case Quadrants.LIQ:
                        square = 3;
                        sin = 3;
                        break;
                    case Quadrants.LOQ:
                        square = 3;
                        sin = 1;
                        break;
                    case Quadrants.UIQ:
                        square = 1;
                        sin = 3;
                        break;
                    case Quadrants.UOQ:
                        square = 1;
                        sin = 1;
                        break;
                };

                // building the parameter vector with the individual anatomy
                double[] temp = new double[] { 1, udinp.MHD, udinp.CLD, udinp.MLW, udinp.MBD, square, sin };

                // calculation of mean values and spreads for each quantile
                for (int index = 0; index < meanVal.Length; index++)
                {
                    // temp is ordered like the beta columns: constant, MHD, CLD, MLW, MBD, square,
                    // sine. Reordering one without the other mixes up the coefficients.
                    double value = 0;           // value = Beta_i * x_i
                    double variance = 0;        // x'*SIGMA*x
                    for (int i = 0; i < temp.Length; i++)
                    {
                        value += mybeta[index, i] * temp[i];
                        for (int j = 0; j < temp.Length; j++)
                        {
                            // The quadratic form is the same for a matrix and its transpose, so
                            // the row- or column-major read-in of the covariance gives the same
                            // variance.
                            variance += temp[i] * temp[j] * mycovar[index, i, j];
                        }
                    }

                    // This logistic curve is bounded by dmax/d0 times the dose ratio. For example,
                    // dmax/d0 = 0.4, ratio = 1 and value + ta = 0 give 0.4 / 2 = 0.2.
                    meanVal[index] = dosemax[org] * doseratio / (1 + Math.Exp(-value - ta));

                    // upper bound of the parameter uncertainty on the logit scale
                    double upper = value + Math.Sqrt(variance) + ta;
                    // derivative of the logistic function concerning the technique factor
                    double deriv = Math.Exp(ta) * Math.Pow(1 + Math.Exp(value), 2) / Math.Pow(1 + Math.Exp(value + ta), 2);
                    // deriv on the line above equals 1 when ta = 0, so the residual term keeps its
                    // fitted scale. diff is the dose change from raising the logit by one standard
                    // error of the linear predictor. Both terms are added in quadrature for sigma.
                    double diff = dosemax[org] * doseratio / (1 + Math.Exp(-upper)) - meanVal[index];

                    // residual error and parameter uncertainty are combined
                    sigmaVal[index] = Math.Sqrt(dosemax[org] * dosemax[org] * doseratio * doseratio * myssedfe[index] * deriv * deriv
                        + diff * diff);
                }

                // now we can calculate the 101 x Samplesize generated random variables on the basis of mean values and spreads
                // i.e. the dose-volume-histogram is generated
                for (int i = 0; i < udinp.SampleSize; i++)
                {
                    // One draw per sample is shared by all 101 quantiles, so each sampled DVH
                    // shifts as a whole by the same number of standard deviations. Drawing per
                    // quantile would decouple the quantiles.
                    double random = rnorm.Sample();
                    for (int q = 0; q < meanVal.Length; q++)
                    {
                        orgdvh[q, i] = meanVal[q] + sigmaVal[q] * random;
                        // Clamping to [0, dmax/d0 * ratio] keeps samples inside the range the
                        // logistic mean can take.
                        if (orgdvh[q, i] < 0)
                        {
                            orgdvh[q, i] = 0;
                        }
                        else if (orgdvh[q, i] > dosemax[org] * doseratio)
                        {
                            orgdvh[q, i] = dosemax[org] * doseratio;
                        }
                    }
                }

                // lastly we store the dVH in the corresponding dictionary for later use
                dvh.Add(org, orgdvh);
            }
        }
    }
}
