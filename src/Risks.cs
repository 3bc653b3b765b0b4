/*
 * Builds per-year, per-sample baseline disease rates and a survival curve for one patient, and
 * turns them into radiation excess risks for organs. BaselineRisks reads rate tables from CSV
 * files, resamples them with Gamma noise and interpolates them to each year from the patient's age
 * up to 99. For lung codes it rescales the rates by a sampled smoking relative risk, then builds
 * survival from life-table, breast-survival and lung-mortality data. DiseaseRisk subclasses
 * combine those baselines per organ with sampled excess-relative-risk parameters and organ doses.
 * RiskValues wraps the resulting age-by-sample arrays and derives cumulative and survival-weighted
 * figures from them.
 */
using System;
using System.Collections.Generic;
using MathNet.Numerics.Distributions;
using Microsoft.VisualBasic.FileIO;
using System.Linq;

namespace PASSOS
{
    /// <summary>
    /// Holds sampled baseline rates per ICD-10 key and one survival matrix. Every array is indexed
    /// [years after the patient's age, sample], so it has 100 - pat.Age rows and nSamples columns.
    /// </summary>
    public class BaselineRisks
    {


        /// <summary>
        /// The order of the three calls matters. Sample needs germanRates filled by
        /// ReadGermanRates. BuildSurvival needs the smoking-adjusted C33/C34 entries that Sample
        /// leaves in baselineRisks, and it also needs the survival array allocated here.
        /// </summary>
        public BaselineRisks(Patient pat, int nSamples)
        {
            germanRates = new Dictionary<string, double[]>();
            germanMortRates = new Dictionary<string, double[]>();
            baselineRisks = new Dictionary<string, double[,]>();
            // A patient aged 100 or more gives a zero or negative first dimension, and array
            // allocation throws for a negative size.
            survival = new double[100 - pat.Age, nSamples];
            // rand is static, so each new BaselineRisks replaces the generator that every instance
            // draws from.
            rand = new Random();
            ReadGermanRates();
            Sample(pat, nSamples);
            BuildSurvival(pat);
        }

        /// <summary>
        /// Returns the internal array itself, so changes made by a caller show up in later calls.
        /// </summary>
        public double[,] Survival()
        {
            return survival;
        }

        /// <summary>
        /// An unknown key leaves thisRisk at its default, so the result is null rather than an
        /// exception. A known key returns the stored array itself, not a copy.
        /// </summary>
        public double[,] Baseline(string icd10)
        {
            baselineRisks.TryGetValue(icd10, out double[,] thisRisk);
            return thisRisk;
        }

        /// <summary>
        /// Keys come from both the cancer file and the CVD file, in dictionary order.
        /// </summary>
        public List<string> Diseases()
        {
            return baselineRisks.Keys.ToList();
        }

        /// <summary>
        /// Method for reading German Incidence data.
        /// </summary>
        private void ReadGermanRates()
        {
            // Correction factors per age group, one set for incidence and one for mortality. They
            // multiply every cancer rate read from the main file below.
            double[] entityFracInc = new double[18];
            double[] entityFracMort = new double[18];


            
            using (TextFieldParser csvParserFrac = new TextFieldParser("data/DE_Incidence_Mortality_Cancer_2013-CorrFactor.csv"))
            {
                csvParserFrac.TextFieldType = FieldType.Delimited;
                csvParserFrac.SetDelimiters(";");
                // Three lines are skipped before the incidence factor row, and one more before the
                // mortality factor row.
                csvParserFrac.ReadLine();
                csvParserFrac.ReadLine();
                csvParserFrac.ReadLine();
                string[] fieldsInc = csvParserFrac.ReadFields();
                csvParserFrac.ReadLine();
                string[] fieldsMort = csvParserFrac.ReadFields();
                // Factors start at column 2 of each row, matching the first rate column of the
                // main file.
                for (int i = 0; i < entityFracInc.Length; i++)
                {
                    try
                    {
                        entityFracInc[i] = Convert.ToDouble(fieldsInc[2 + i]);
                        entityFracMort[i] = Convert.ToDouble(fieldsMort[2 + i]);
                    }
                    catch (FormatException)
                    {
                        // Both conversion failures are rethrown as ArgumentException with the
                        // offending texts. A missing column would still throw
                        // IndexOutOfRangeException, which these handlers do not catch.
                        throw new ArgumentException(
                            "Could not convert" + fieldsInc[2 + i] + " or " + fieldsMort[2 + i] + " to double.", 
                            "BaselineRisks.ReadGermanRates()");
                    }
                    catch (InvalidCastException)
                    {
                        throw new ArgumentException(
                            "Could not convert" + fieldsInc[2 + i] + " or " + fieldsMort[2 + i] + " to double.",
                            "BaselineRisks.ReadGermanRates()");
                    }
                }
            }

            // Each kept row gives 18 incidence values in columns 2..19 and 18 mortality values in
            // columns 20..37.
            using (TextFieldParser csvParser = new TextFieldParser("data/DE_Incidence_Mortality_Cancer_2013.csv"))
            {
                csvParser.TextFieldType = FieldType.Delimited;
                csvParser.SetDelimiters(";");
                csvParser.ReadLine();                                   //read the first header line
                csvParser.ReadLine();                                   //read the second header line 

                //read the data
                while (!csvParser.EndOfData)
                {
                    //read all the field of the line into an array
                    string[] fields = csvParser.ReadFields();

                    //fields that are from cancer contain in colum 14 an ICD-10 code
                    string icdKey = fields[0];
                    // Rows whose column 14 is empty are skipped without being stored.
                    if (fields[14] != "")
                    {
                        double[] rates = new double[18]; //for all diseases except CVD (the functional form does not depend on this)
                        double[] mortRates = new double[18];
                        for (int i = 0; i < 18; i++)
                        {
                            int CICol = 2 + i;
                            try
                            {
                                // Scales by 1e-5 and by the matching correction factor. A value of
                                // 50 with factor 1.2 becomes 50 * 0.00001 * 1.2 = 0.0006.
                                rates[i] = Convert.ToDouble(fields[CICol]) * 0.00001 * entityFracInc[i];
                                // Mortality for age group i sits 18 columns after its incidence,
                                // so group 0 reads column 20.
                                mortRates[i] = Convert.ToDouble(fields[CICol + 18]) * 0.00001 * entityFracMort[i];
                            }
                            catch (FormatException)
                            {
                                throw new System.ArgumentException(
                                    "Could not convert" + fields[CICol] + " or " + fields[CICol + 18] + " to double.",
                                    "BaselineRisks.ReadGermanRates()");
                                    
                            }
                            catch (InvalidCastException)
                            {
                                throw new System.ArgumentException(
                                    "Could not convert" + fields[CICol] + " or " + fields[CICol + 18] + " to double.",
                                    "BaselineRisks.ReadGermanRates()");
                            }
                        }
                        //save the incidence rates for the entity to the dictionary
                        germanRates.Add(icdKey, rates);
                        // Dictionary.Add throws ArgumentException on a repeated key, so each ICD
                        // key may appear only once across all three files.
                        germanMortRates.Add(icdKey, mortRates);
                    }
                    //else just go on (the codes are inferior level codes from meta, which are not used in this model)
                }
            }

            using (TextFieldParser csvParserCVD = new TextFieldParser("data/DE_Mortality_CVD.csv"))
            {
                csvParserCVD.TextFieldType = FieldType.Delimited;
                csvParserCVD.SetDelimiters(";");
                // Data rows start on the eighth line of the file.
                for (int i = 0; i < 7; i++) //skip first 7 lines (irrelevant)
                    csvParserCVD.ReadLine();

                // At most six rows are read, fewer if the file ends first. The single & evaluates
                // both conditions every time, which is harmless here.
                for (int dCardio = 0; dCardio <= 5 & !csvParserCVD.EndOfData; dCardio++)
                {
                    //read the fields as entries in a string vector
                    string[] fields = csvParserCVD.ReadFields();

                    string cvdKey = fields[0];
                    // CVD rows have 19 age groups starting at column 3, one group more than the
                    // cancer rows. No correction factor is applied to them.
                    double[] rates = new double[19]; //5 year age groups

                    for (int i = 0; i < 19; i++)
                    {
                        int CVDCol = 3 + i;
                        try
                        {
                            rates[i] = Convert.ToDouble(fields[CVDCol]) * 0.00001;
                        }
                        catch (FormatException)
                        {
                            throw new System.ArgumentException("Could not convert" + fields[CVDCol] + "to double.", "BaselinRisks.ReadGermanRates()");

                        }
                        catch (InvalidCastException)
                        {
                            throw new System.ArgumentException("Could not convert" + fields[CVDCol] + "to double.", "BaselinRisks.ReadGermanRates()");

                        }
                    }
                    //save the incidence rates for the entity to the dictionary
                    germanRates.Add(cvdKey, rates);
                    // The same array object goes into both dictionaries, so CVD incidence and
                    // mortality are one shared array.
                    germanMortRates.Add(cvdKey, rates);
                }
            }
        }

        /// <summary>
        /// Sample the baseline risks
        /// </summary>
        /// <param name="pat"></param>
        /// <param name="nSamples"></param>
        private void Sample(Patient pat, int nSamples)
        {
            //the ages are the midpoints of the age groups from the cancer data file
            double[] midAgeGrid = { 2.5, 7.5, 12.5, 17.5, 22.5, 27.5, 32.5, 37.5, 42.5, 47.5, 52.5, 57.5, 62.5, 67.5, 72.5, 77.5, 82.5, 87.5 };
            // The CVD grid has 19 points, and its first point is 3.0 rather than 2.5.
            double[] agegrid = { 3.0, 7.5, 12.5, 17.5, 22.5, 27.5, 32.5, 37.5, 42.5, 47.5, 52.5, 57.5, 62.5, 67.5, 72.5, 77.5, 82.5, 87.5, 92.5 };
            //sample gamma distributed counts around the rates

            foreach (KeyValuePair<string, double[]> ageEntity in germanRates)
            {
                germanRates.TryGetValue(ageEntity.Key, out double[] ageSpecificFrequency);
                // Rows are age groups and columns are samples. Groups below j stay zero.
                double[,] rates = new double[ageSpecificFrequency.Length, nSamples];
                int j = 0;
                // Age groups before j are never sampled and keep rate 0. j is the last midpoint
                // below pat.Age (or the first), which the first years interpolate from. For age 50,
                // j = 9 (midpoint 47.5). A pat.Age above 92.5 runs j past the 18-entry grid and throws.
                while (midAgeGrid[j] + 5.0 < pat.Age)
                    j++;
                for (int i = j; i < ageSpecificFrequency.Length; i++)
                {
                    // With shape rate * count and rate parameter 1, the draw has mean rate * count
                    // and variance rate * count. Dividing by the count gives a sampled rate with
                    // the original mean and variance rate / count. For example, 0.001 * 2000000
                    // gives shape 2000, so the rates spread by about 2.2% (1/sqrt(2000)).
                    // populationCount has 19 entries, so it covers both the 18-group and the
                    // 19-group arrays.
                    Gamma gam = new Gamma(ageSpecificFrequency[i] * populationCount[i], 1.0, rand);
                    for (int k = 0; k < nSamples; k++)
                        rates[i, k] = gam.Sample() / populationCount[i] ;
                }
                double[] ageArray;
                // The array length alone picks the age grid: 18 groups use midAgeGrid and 19
                // groups use the CVD grid.
                if (ageSpecificFrequency.Length == 18)
                {
                    ageArray = midAgeGrid;
                }
                else
                {
                    ageArray = agegrid; //this is the ageGrid for CVD
                }
                double[,] ratesInterpo = new double[100 - pat.Age, nSamples];
                for (int i = 0; i < nSamples; i++)
                {
                    double[] ratesOneRun = new double[ageSpecificFrequency.Length];
                    // Entries below j remain zero in each run, so Interpolate only relies on the
                    // groups from j upward for ages at or above the patient's age.
                    for (int l = j; l < ageSpecificFrequency.Length; l++)
                        ratesOneRun[l] = rates[l, i];
                    for (int age = pat.Age; age < 100; age++)
                    {
                        // Row 0 holds the patient's current age. For age 50 the rows cover ages
                        // 50..99.
                        ratesInterpo[age - pat.Age, i] = Interpolate(ageArray, ratesOneRun, age);
                    }
                }
                // The key set matches germanRates, including the CVD keys.
                baselineRisks.Add(ageEntity.Key, ratesInterpo);
            }
            //adjust the lung cancer baseline risks for smoking
            //frequencies of the 6 smoking categories (rows) for 7 age groups (columns)
            double[,] histologyFrequency = { { 69.4, 51.1, 49.9, 50.1, 44.6, 49.1, 68.3 }, { 7.2, 14.8, 22.7, 21.7, 30.6, 31.4, 24.9 },
                                        { 18.018, 24.9271, 18.1388, 16.7226, 12.4992, 11.1744, 3.9168 }, { 4.446, 6.479, 4.3566, 5.6964, 7.5888, 4.2486, 1.4892 },
                                        { 0.815724, 2.26424, 4.1163020, 4.79823, 3.931544, 3.30091, 1.157020 }, { 0.167076, 0.46376, 0.842098, 0.98277, 0.805256, 0.67609, 0.23698 } };

            // This factor sets how concentrated the Dirichlet draws are around the tabulated
            // proportions. Larger values give less spread.
            int nr = 500; //to generate 6-dim Dirichlet vector
            //normalize the columns, because they do not sum to 100%
            for (int i = 0; i < histologyFrequency.GetLength(1); i++)
            {
                // Each age column is divided by its own sum, so the six smoking shares of every
                // column add to 1.
                double colSum = 0.0;
                for (int d = 0; d < histologyFrequency.GetLength(0); d++)
                    colSum += histologyFrequency[d, i];
                for (int d = 0; d < histologyFrequency.GetLength(0); d++)
                    histologyFrequency[d, i] = histologyFrequency[d, i] / colSum;
            }
            var histologyGroup = new double[histologyFrequency.GetLength(0), 10];
            //spread the 7 age groups onto 10 five-year age groups
            for (int i = 0; i < histologyFrequency.GetLength(0); i++)
            {
                // Columns 0, 1 and 6 fill one five-year slot each, and columns 2..5 are copied
                // into two slots each. That gives 3 + 4*2 + ... = 10 slots lined up with ageGrid
                // below.
                histologyGroup[i, 0] = histologyFrequency[i, 0];
                histologyGroup[i, 1] = histologyFrequency[i, 1];
                histologyGroup[i, 2] = histologyFrequency[i, 2];
                histologyGroup[i, 3] = histologyFrequency[i, 2];
                histologyGroup[i, 4] = histologyFrequency[i, 3];
                histologyGroup[i, 5] = histologyFrequency[i, 3];
                histologyGroup[i, 6] = histologyFrequency[i, 4];
                histologyGroup[i, 7] = histologyFrequency[i, 4];
                histologyGroup[i, 8] = histologyFrequency[i, 5];
                histologyGroup[i, 9] = histologyFrequency[i, 6];
            }
            // Below 22.5 Interpolate ramps linearly from zero, and above 67.5 it holds the last
            // column. A patient aged 80 therefore uses only the 67.5 proportions.
            double[] ageGrid = new double[] { 22.5, 27.5, 32.5, 37.5, 42.5, 47.5, 52.5, 57.5, 62.5, 67.5 };
            var interpolated = new double[histologyGroup.GetLength(0), 100 - pat.Age];
            for (int i = 0; i < histologyGroup.GetLength(0); i++) //loop over smoking categories
            {
                double[] rates = new double[ageGrid.Length];
                for (int j = 0; j < ageGrid.Length; j++)
                    rates[j] = histologyGroup[i, j];
                for (int x = pat.Age; x < 100; x++)
                    interpolated[i, x - pat.Age] = Interpolate(ageGrid, rates, x);
            }
            

            //sample smoking category frequencies per age
            var histologyRates = new double[100 - pat.Age, histologyGroup.GetLength(0), nSamples];
            // One Dirichlet per year of age, drawn once per sample. Each draw is a six-element
            // proportion vector that sums to 1.
            for (int i = pat.Age; i < 100; i++)
            {
                double[] alphaDirichlet = new double[histologyGroup.GetLength(0)];
                for (int j = 0; j < alphaDirichlet.Length; j++)
                    alphaDirichlet[j] = nr * interpolated[j, i - pat.Age] + 1.0;
                Dirichlet dirichlet = new Dirichlet(alphaDirichlet, rand);
                for (int j = 0; j < nSamples; j++) // sample nr Dirichlet
                {
                    double[] draw = dirichlet.Sample();
                    for (int k = 0; k < histologyGroup.GetLength(0); k++)
                    {
                        histologyRates[i - pat.Age, k, j] = draw[k];
                    }
                }
            }

            //relative risks by smoking category with lower and upper limits
            double[] rrSmoking = { 1.0, 2.8, 3.2, 8.8, 22.1, 40.2 };
            double[] rrSmokingLL = { 1.0, 2.4, 2.6, 7.4, 16.5, 23.7 };
            double[] rrSmokingUL = { 1.0, 3.3, 4.0, 10.6, 29.4, 68.1 };

            // A standard normal (mean 0, sd 1), used as a multiplicative log-scale factor.
            Normal normal = new Normal(rand);
            double[,] sampledRRSmoking = new double[rrSmoking.Length, nSamples];
            for (int i = 0; i < rrSmoking.Length; i++)
            {
                // The limits are treated as a 95% interval on the log scale. For category 1,
                // ln(3.3/2.4)/2/1.96 ≈ 0.081, so the sampled RR is 2.8 * exp(0.081 * z). Category
                // 0 has equal limits, so sigma is 0 and its RR is always 1.
                double sigmaP = Math.Log(rrSmokingUL[i] / rrSmokingLL[i]) / 2 / 1.96;
                for (int j = 0; j < nSamples; j++)
                    sampledRRSmoking[i, j] = rrSmoking[i] * Math.Exp(normal.Sample() * sigmaP);
            }
            //adjust to RR
            baselineRisks.TryGetValue("C33", out double[,] baseC33);//Trachea
            // Both C33 and C34 must have been read from the cancer file. These are the stored
            // arrays, so the loop below changes baselineRisks in place.
            baselineRisks.TryGetValue("C34", out double[,] baseC34);//Lung
            // Divides each rate by the population-average RR, which is the shares weighted by the
            // sampled RRs, and multiplies by the RR of the patient's category. If the shares are
            // 0.5/0.5 over RR 1 and 3 and the patient is in the RR-3 group, the rate is scaled by
            // 3/2. (int)pat.Smoking must lie in 0..5.
            for (int i = pat.Age; i < 100; i++)
            {
                for (int j = 0; j < nSamples; j++)
                {
                    double tempsum = 0;
                    for (int s = 0; s < rrSmoking.Length; s++)
                        tempsum += sampledRRSmoking[s, j] * histologyRates[i - pat.Age, s, j];
                    baseC33[i - pat.Age, j] = baseC33[i - pat.Age, j] * sampledRRSmoking[(int)pat.Smoking, j] / tempsum;
                    baseC34[i - pat.Age, j] = baseC34[i - pat.Age, j] * sampledRRSmoking[(int)pat.Smoking, j] / tempsum;
                }
            }
        }

        /// <summary>
        /// Building a survival curve as 1 - cancer_incidence - other_mortality
        /// </summary>
        /// <param name="pat"></param>
        private void BuildSurvival(Patient pat)
        {
            // Holds one life-table value per year from the patient's age. Years not reached before
            // the file ends stay 0.
            double[] otherMort = new double[100 - pat.Age];
            using (TextFieldParser csvParserMort = new TextFieldParser("data/SterbetafelDeutschland2015-weiblich.csv"))
            {
                csvParserMort.TextFieldType = FieldType.Delimited;
                csvParserMort.SetDelimiters(";");
                for (int i = 0; i < pat.Age + 15 & !csvParserMort.EndOfData; i++)
                    csvParserMort.ReadLine();

                for (int i = 0; i < 100 - pat.Age & !csvParserMort.EndOfData; i++)
                {
                    //read the fields as entries in a string vector
                    string[] fields = csvParserMort.ReadFields();
                    try
                    {
                        // Column 5 of each row is the life-table value used below.
                        otherMort[i] = Convert.ToDouble(fields[5]);
                    }
                    catch (FormatException)
                    {
                        throw new System.ArgumentException("Could not convert" + fields[5] + "to double.", "BaselineRisks.ReadGermanRates()");

                    }
                    catch (InvalidCastException)
                    {
                        throw new System.ArgumentException("Could not convert" + fields[5] + "to double.", "BaselineRisks.ReadGermanRates()");

                    }
                }
            }

            double[] survivalBrbr = new double[100 - pat.Age];

            // The second line is the header with the TNM keys. The 16 data rows follow after two
            // more lines.
            using (TextFieldParser csvParserBrbr = new TextFieldParser("data/BrustkrebsÜberleben.csv"))
            {
                csvParserBrbr.TextFieldType = FieldType.Delimited;
                csvParserBrbr.SetDelimiters(";");
                csvParserBrbr.ReadLine();
                //find correct column for TNM stage
                string[] fields = csvParserBrbr.ReadFields();
                int col;                                        //column containing the survival data for our TNM
                // Every 'p' in the TNM text becomes '+' and a leading 'p' is added. A text
                // "TXNXMp" becomes "pTXNXM+", which is then replaced by the key "pT_N_M1".
                string TNM = pat.TNM.ToString();
                TNM = "p" + TNM.Replace("p", "+");
                if (TNM == "pTXNXM+")
                    TNM = "pT_N_M1";

                // Keys sit in the even columns 2..26, 13 in all. If no key matches, col ends at 28
                // and the next check throws.
                for (col = 2; col < 28; col += 2)               // location of TNM keys
                {
                    if (fields[col].Trim() == TNM)
                        break;
                }
                if (col >= 28)
                    throw new ArgumentException("Could not find the TNM status " + TNM + " in file BrustkrebsÜberleben.", "BaselineRisks.BuildSurvival()");

                csvParserBrbr.ReadLine();                       //skip the 2nd header line
                csvParserBrbr.ReadLine();
                // Writes survivalBrbr[0..15], so it needs at least 16 entries, that is pat.Age ≤
                // 84.
                for (int i = 0; i <= 15; i++)                   // 5-year bins over 80 years
                {
                    fields = csvParserBrbr.ReadFields();

                    // A dash is stored as -1.0. That marker decides below where extrapolation
                    // starts.
                    if (fields[col].Equals(" -") || fields[col].Equals("-")) //no survival data for this bin (<30 yr)
                    {
                        survivalBrbr[i] = -1.0;
                    }
                    else
                    {
                        try
                        {
                            // Percent values become fractions, so 85 becomes 0.85.
                            survivalBrbr[i] = Convert.ToDouble(fields[col]) / 100.0;
                        }                       //abs survival is given in percent
                        catch (FormatException)
                        {
                            throw new System.ArgumentException("Could not convert" + fields[col] + " to double.", "BaselineRisks.BuildSurvival()");
                        }
                        catch (InvalidCastException)
                        {
                            throw new System.ArgumentException("Could not convert" + fields[col] + "to double.", "BaselineRisks.BuildSurvival()");
                        }
                    }
                }
            }

            int extrapolationStart = 5;                         //skip first 5 years age bins which are not or not well defined
            // Finds the first -1 at index 5 or later. If there is none, extrapolationStart ends at
            // 16. Index 5 must hold real data, because the ratio below reads index
            // extrapolationStart - 6. That ratio, s[start-1]/s[start-6], spans five steps, and its
            // fifth root rr is the average factor per step.
            for (; extrapolationStart <= 15; extrapolationStart++)
            {
                if (survivalBrbr[extrapolationStart] == -1.0) //was not defined above
                    break;                                      //starting point for building the calculation
            }

            //age bin width used for cancer and mortality data is the same
            double rr = Math.Pow(survivalBrbr[extrapolationStart - 1] / survivalBrbr[extrapolationStart - 6], 0.2);
            // Continues geometrically from the last known value. With s[15] = 0.8 and s[10] = 0.9,
            // rr = (0.8/0.9)^0.2 ≈ 0.977, so s[16] ≈ 0.781 and later entries keep shrinking by
            // that factor.
            for (int i = extrapolationStart; i < survivalBrbr.Length; i++)
                //extend the rest of the breast cancer survival with constant factor
                survivalBrbr[i] = survivalBrbr[i - 1] * rr;

            //Realtive survival,
            double[] mortCancBrbr = new double[otherMort.Length];
            // The life-table column is scaled to 1 at the patient's age and multiplied by breast
            // survival. A zero otherMort[0], for example from a short file, makes every entry
            // non-finite.
            for (int i = 0; i < otherMort.Length; i++)
                mortCancBrbr[i] = otherMort[i] / otherMort[0] * survivalBrbr[i];

            double[] otherMortAge = new double[survival.GetLength(0)];
            double[,] brbrInc = new double[survival.GetLength(0), survival.GetLength(1)];
            double[] interpoMidAgeGrid = new double[] { 2.5, 7.5, 12.5, 17.5, 22.5, 27.5, 32.5, 37.5, 42.5, 47.5, 52.5, 57.5, 62.5, 67.5, 72.5, 77.5, 82.5, 87.5 };
            // C33 and C34 add into the same two arrays, so both lung-cancer codes are pooled.
            foreach (string otherEntity in new string[] { "C33", "C34" })
            {
                germanMortRates.TryGetValue(otherEntity, out double[] mortRates);
                germanRates.TryGetValue(otherEntity, out double[] incRates);
                baselineRisks.TryGetValue(otherEntity, out double[,] baseRisks);

                for (int age = 0; age < survival.GetLength(0); age++)
                {
                    // Rates are interpolated on the 18-point cancer grid at absolute age pat.Age +
                    // age.
                    double usedMortRates = Interpolate(interpoMidAgeGrid, mortRates, pat.Age + age);
                    double usedIncRates = Interpolate(interpoMidAgeGrid, incRates, pat.Age + age);
                    // otherMortAge sums the tabulated population mortality. brbrInc converts each
                    // sample's smoking-adjusted incidence into mortality using that age's
                    // mortality-to-incidence ratio. Ages with zero tabulated incidence add nothing
                    // to brbrInc.
                    otherMortAge[age] += usedMortRates;
                    for (int i = 0; i < survival.GetLength(1); i++)
                        if (usedIncRates > 0)
                            brbrInc[age, i] += baseRisks[age, i] * usedMortRates / usedIncRates;
                }
            }

            // The first row is fixed at 1 for every sample.
            for (int i = 0; i < survival.GetLength(1); i++)
                survival[0, i] = 1.0; // Survival for 1st year = 1 (DO NOT ASSUME INCIDENT CASES but patient)

            // Both arrays become running totals, and row i uses the totals through year i-1.
            // exp(+otherMortAge) removes the accumulated population lung-cancer mortality from the
            // scaled survival, and exp(-brbrInc) applies the sample's own lung-cancer mortality
            // instead.
            for (int i = 1; i < survival.GetLength(0); i++)
            {
                otherMortAge[i] += otherMortAge[i - 1];

                for (int j = 0; j < survival.GetLength(1); j++)
                {
                    brbrInc[i, j] += brbrInc[i - 1, j];
                    survival[i, j] = mortCancBrbr[i] * Math.Exp(otherMortAge[i - 1] - brbrInc[i - 1, j]);
                }
            }
        }

        /// <summary>
        /// linearly interpolate the rates between ages
        /// </summary>
        /// <param name="ageGrid">ages in (increasing) order for which the rates are given</param>
        /// <param name="rates"> rates for ageGrid</param>
        /// <param name="age"> age for that interpolation is needed</param>
        /// <returns></returns>
        private double Interpolate(double[] ageGrid, double[] rates, double age)
        {
            // Ages below the first grid point are scaled linearly from zero, ages above the last
            // point keep the last rate, and ages in between interpolate linearly between
            // neighbours. ageGrid and rates must have the same length, with the grid increasing.
            int nGrid = ageGrid.Length;
            if (age < ageGrid[0])
            {
                // At age 0 this returns 0. On midAgeGrid, age 1 returns 0.4 * rates[0].
                return age * rates[0] / ageGrid[0];
            }

            if (age > ageGrid[nGrid - 1])
            {
                // An age exactly on the last grid point is handled below and also gives
                // rates[nGrid-1].
                return rates[nGrid - 1];
            }

            int i = 0;
            // i becomes the first index whose grid value exceeds age, or the last index if none
            // does. On midAgeGrid, age 50 gives i = 10, so the result is rates[9] + 2.5 *
            // (rates[10] - rates[9]) / 5. An age exactly on a grid point returns that point's
            // rate.
            for (int j = 1; j < nGrid; j++)
            {
                i = j;
                if (age < ageGrid[j])
                {
                    break;
                }
            }

            return rates[i - 1] + (age - ageGrid[i - 1]) * (rates[i] - rates[i - 1]) / (ageGrid[i] - ageGrid[i - 1]);
        }

        /// <summary>
        /// Incidence rates per key and age group. CVD keys share their array with germanMortRates.
        /// </summary>
        private Dictionary<string, double[]> germanRates;
        private Dictionary<string, double[]> germanMortRates;
        /// <summary>
        /// Sampled, interpolated rates per key. C33 and C34 are smoking-adjusted after Sample.
        /// </summary>
        private Dictionary<string, double[,]> baselineRisks;
        private double[,] survival;
        /// <summary>
        /// One count per age group, 19 in all, used as the Gamma scale above. Indices line up with
        /// the age groups of each rate array.
        /// </summary>
        static private readonly double[] populationCount =
        {
            1661222.0, 1707427.0, 1883008.0, 1982300.0, 2402229.0, 2458088.0, 2459770.0, 2345637.0, 3036417.0, 3486187.0, 3221592.0, 2814769.0, 2537562.0, 2082721.0, 2643417.0, 1999467.0,
            1445242.0, 972825.0,  503310.0
        };

        /// <summary>
        /// Shared by all instances and replaced in each constructor.
        /// </summary>
        protected static Random rand;

    }

    /// <summary>
    /// Stores the references it is given without copying. Rows are years from the starting age and
    /// columns are samples.
    /// </summary>
    public class RiskValues
    {
        //DiseaseRisk is our the interface to outside which provides
        //RiskValues for LAR, YLL and our baseline - they are indexed by age and sample

        public RiskValues(int _age, double[,] _baseline, double[,] _excess)
        {
            age = _age;
            baseline = _baseline;
            excess = _excess;
        }

        public int Age()
        {
            return age;
        }

        public double[,] Baseline()
        {
            return baseline;
        }

        public double[,] Excess()
        {
            return excess;
        }

        public double[] Baseline(int i)
        {
            // i is an absolute age and must lie in age..age+rows-1. For a start age of 50 with 50
            // rows, valid ages are 50..99.
            if (i< age || i >= age+baseline.GetLength(0))
            {
                throw new ArgumentException("There are no RiskValues for age= " + i + ".", "RiskValues.Baseline(int)");
            }
            // Returns a fresh copy of one row, so the caller may change it freely.
            double[] baseAgeSample = new double[baseline.GetLength(1)];
            for(int j=0;j<baseline.GetLength(1); j++)
            {
                baseAgeSample[j] = baseline[i-age, j];
            }
            return baseAgeSample;
        }
        public double[] Excess(int i)
        {
            // Same range rule as Baseline(int), checked against the excess rows.
            if (i < age || i >= age + excess.GetLength(0))
            {
                throw new ArgumentException("There are no RiskValues for age= " + i + ".", "RiskValues.Excess(int)");
            }
            double[] excessAgeSample = new double[excess.GetLength(1)];
            for (int j = 0; j < excess.GetLength(1); j++)
            {
                excessAgeSample[j] = excess[i - age, j];
            }
            return excessAgeSample;

        }

        //for LAR we need to add the survival weight
        public double[,] LAR(double[,] survival)
        {
            // Survival must have exactly the shape of excess.
            if (survival.GetLength(0) != excess.GetLength(0) || survival.GetLength(1) != excess.GetLength(1))
            {
                throw new ArgumentException("Need survival for each age and sample to calculate LAR.", "RiskValues.Excess(int)");
            }
            // Running total over years of survival-weighted excess for each sample. Row i holds
            // the sum for rows 0..i.
            double[,] tempLAR = new double[excess.GetLength(0), excess.GetLength(1)];
            for (int i = 0; i < tempLAR.GetLength(0); i++)
            {
                for (int j = 0; j < tempLAR.GetLength(1); j++)
                {
                    if (i > 0)
                        tempLAR[i, j] = tempLAR[i - 1, j];

                    tempLAR[i, j] += excess[i, j] * survival[i, j];
                }
            }
            return tempLAR;

        }

        public double[] LAR(double[,] survival, int i)
        {
            // Accepts ages age+1..age+rows and returns the running total through the year before
            // i. For a start age of 50, i = 51 returns row 0. The bound is checked against
            // baseline rows, and the whole matrix is recomputed on every call.
            if (i <= age || i> age+baseline.GetLength(0))
            {
                throw new ArgumentException("There are no RiskValues for age= " + i + ".", "RiskValues.LAR(int)");
            }

            double[,] temp = LAR(survival);
            double[] LARAgeSample = new double[baseline.GetLength(1)];
            for (int j = 0; j < baseline.GetLength(1); j++)
            {
                LARAgeSample[j] = temp[i - age-1,  j];
            }
            return LARAgeSample;
        }

        //for YLL we want to weight with survival and add up all years to overall probability
        public double[] YLL(double[,] survival)
        {
            // exposure holds the cumulative excess before the current year, so year 0 always adds
            // 0. Each later year adds survival times 1 - exp(-exposure). survival must have at
            // least the shape of excess, because it is not checked.
            double[] exposure = new double[excess.GetLength(1)];
            double[] YLL = new double[excess.GetLength(1)];
            for (int i = 0; i < excess.GetLength(0); i++)
            {
                for (int j = 0; j < excess.GetLength(1); j++)
                {
                    YLL[j] += survival[i, j] * (1 - Math.Exp(-exposure[j]));
                    exposure[j] += excess[i, j];
                }
            }
            return YLL;
        }

        /// <summary>
        /// The first age covered by row 0.
        /// </summary>
        private readonly int age;
        private double[,] baseline;
        private double[,] excess;
    }

    /// <summary>
    /// Base for per-organ disease models. It keeps the inputs and the baseline and excess matrices
    /// that Risks() exposes.
    /// </summary>
    public abstract class DiseaseRisk  
    {
        //Specific diseases derive from this class, the abstract parent class.

        //It has an owner list (organs)

        //Constructor 
        protected DiseaseRisk(Patient pat, OrganDoses od, BaselineRisks br, Organs[] orgs, string[] baseDiseaseICDs)
        {
            patient = pat;
            organDoses = od;
            baselineRisks = br;
            // Organs and ICD codes are paired by index, so both arrays must have the same length.
            if (orgs.Length != baseDiseaseICDs.Length)
            {
                throw new ArgumentException("The number of Organs (->OrganDoses) must match the number of diseases.", "DiseaseRiskERR.DiseaseRiskERR(...)");
            }
            organList = orgs;
            diseaseList = baseDiseaseICDs;
            // Each lung counts half and every other organ counts fully. If both lungs list the
            // same code, their halves add up to one full copy of that rate.
            double[] orgFactors = new double[orgs.Length];
            for (int i = 0; i < organList.Length; i++)
            {
                orgFactors[i] = 1.0;
                if (organList[i] == Organs.Lung_left || organList[i] == Organs.Lung_right)
                {
                    orgFactors[i] = 0.5;
                }
            }
            // Empty lists skip the baseline, leaving it null. Subclasses that pass empty lists
            // must fill baseline themselves.
            if (baseDiseaseICDs.Length > 0)
            {
                SetBaseline(orgFactors);
            }
            // The base constructor body finishes before any subclass body runs, so subclass code
            // such as SampleBeta sees this generator. It is static and shared by all DiseaseRisk
            // instances.
            rand = new Random();
        }

        /// <summary>
        /// Wraps the current baseline and excess without copying.
        /// </summary>
        public RiskValues Risks()
        {
            return new RiskValues(patient.Age, baseline, excess);
        }
        
        protected void SetBaseline(double[] orgFractions)
        {
            // Row and sample counts come from the first code. Every code must exist in
            // baselineRisks, because Baseline returns null for an unknown key, and all entries
            // must share that shape.
            int nAges = baselineRisks.Baseline(diseaseList[0]).GetLength(0);
            int nSamples = baselineRisks.Baseline(diseaseList[0]).GetLength(1);

            baseline = new double[nAges, nSamples];
            //recalculate by organ fraction
            for (int d = 0; d < diseaseList.Length; d++) //loop over all diseases in the owner list of organs
            {
                string disease = diseaseList[d]; //intra-organ disease specification
                double[,] dBase = baselineRisks.Baseline(disease); //risks for that disease
                for (int age = 0; age < nAges; age++)
                {
                    for (int s = 0; s < nSamples; s++)
                    {
                        // The weighted sum over all listed codes. For left and right lung each
                        // weighted 0.5, the result is the mean of the two entries.
                        baseline[age, s] += orgFractions[d] * dBase[age, s]; //add the baseline risks for each organ
                    }
                }
            }
        }

        protected Patient patient;
        protected OrganDoses organDoses;
        protected BaselineRisks baselineRisks;
        protected Organs[] organList;
        protected string[] diseaseList;
        protected double[,] baseline;
        protected double[,] excess;

        protected static Random rand; //random number generator
    }

    /// <summary>
    /// Multiplicative models: excess equals baseline rate times an excess relative risk computed
    /// per organ.
    /// </summary>
    public abstract class DiseaseRiskMult : DiseaseRisk
    {
        public DiseaseRiskMult(Patient pat, OrganDoses od, BaselineRisks br, Organs[] orgs, string[] baseDiseaseICDs) : 
            base(pat, od, br, orgs, baseDiseaseICDs)
        { }

        protected abstract double[,] RiskModelERR(double[,] beta, Organs org);
        protected abstract double[,] SampleBeta(); //model specific distribution of parameters

        /// <summary>
        /// Needs a baseline, so the organ and disease lists must be non-empty.
        /// </summary>
        protected void GenerateRisks()
        {
            excess = new double[baseline.GetLength(0), baseline.GetLength(1)];
            // One parameter set per sample is drawn once and shared by all organs, so organs stay
            // correlated within a sample.
            double[,] beta = SampleBeta();
            for (int i = 0; i < organList.Length; i++)
            {
                var b = baselineRisks.Baseline(diseaseList[i]);
                double[,] tempERR = RiskModelERR(beta, organList[i]);
                double organFactor = 1.0;
                if (organList[i] == Organs.Lung_left || organList[i] == Organs.Lung_right)
                {
                    organFactor = 0.5;
                }
                for (int j = 0; j < excess.GetLength(0); j++)
                    for (int k = 0; k < baseline.GetLength(1); k++)
                    {
                        // The lung halving here matches the weighting used for the baseline in the
                        // constructor.
                        excess[j, k] += organFactor * b[j, k] * tempERR[j, k];
                    }
            }
        }
    }

    /// <summary>
    /// The ERR rises with mean organ dose through exp(beta0) - 1 and is switched on over time by a
    /// sigmoid in years after the patient's age.
    /// </summary>
    public class DiseaseRiskCancerERR : DiseaseRiskMult
    {
        public DiseaseRiskCancerERR(Patient pat, OrganDoses od, BaselineRisks br, Organs[] orgs, string[] baseDiseaseICDs, double betaMean, double betaSigma) :
            base(pat, od, br, orgs, baseDiseaseICDs)
        {
            // Both values must be set before GenerateRisks, because SampleBeta reads them.
            mean = betaMean;
            sig = betaSigma;
            GenerateRisks();
        }

        protected override double[,] RiskModelERR(double[,] beta, Organs org)
        {
            double[,] retVal = new double[baseline.GetLength(0), baseline.GetLength(1)];
            // One mean organ dose per sample.
            double[] meanDose = organDoses.Means(org); //mean organ dose
            for (int age = 0; age < retVal.GetLength(0); age++)
                for (int sample = 0; sample < retVal.GetLength(1); sample++)
                {
                    double expPar = (Math.Exp(beta[0, sample]) - 1.0) * meanDose[sample];
                    // age here is the row offset from the patient's age, not an absolute age. At
                    // offset 0, beta1/0 is infinite, so the factor is 0. With beta1 = 3.5, the
                    // factor is 0.5 at offset 3.5 and about 0.987 at offset 7.
                    double age_mod = 1.0 / (1.0 + Math.Pow(beta[1, sample] / age, 6.25));
                    retVal[age, sample] = expPar * age_mod;
                }
            return retVal;
        }

        /// <summary>
        /// Row 0 holds the log-scale dose coefficient, drawn from a normal with mean and sig. Row 1
        /// holds the sigmoid midpoint, uniform on 3..4.
        /// </summary>
        protected override double[,] SampleBeta()
        {
            double[,] beta = new double[2, baseline.GetLength(1)];
            MathNet.Numerics.Distributions.Normal normal = new MathNet.Numerics.Distributions.Normal(mean, sig, rand);

            MathNet.Numerics.Distributions.ContinuousUniform betaAge =
                new MathNet.Numerics.Distributions.ContinuousUniform(3, 4, rand);

            for (int i = 0; i < beta.GetLength(1); i++)
            {
                beta[0, i] = normal.Sample();
                beta[1, i] = betaAge.Sample();
            }
            return beta;
        }

        private readonly double mean, sig; //parameters of the normal distribution used for the excess effect
    }
    //This function reads in 2 ERRs (low and high) for a circumscribed volume and calculates a joint risk
    class DiseaseRiskCombineLinearMonotonously : DiseaseRisk
    {
        /// <summary>
        /// Passes empty lists to the base constructor so no baseline is built there. The baseline
        /// is taken from the low model, and excess comes from joining the two models' dose
        /// responses.
        /// </summary>
        public DiseaseRiskCombineLinearMonotonously(Patient pat, OrganDoses od, BaselineRisks br, 
            DiseaseRisk drLow, DiseaseRisk drHigh,
            Organs org, double transLow, double transHigh):
            base(pat, od, br, new Organs[] {}, new String[] { } )
        {
            // Risks() builds a new wrapper on each call, but all three arrays are the sub-models'
            // own matrices.
            double[,] low = drLow.Risks().Baseline();
            double[,] lowERR = drLow.Risks().Excess();
            double[,] highERR = drHigh.Risks().Excess();

            // Only the total element counts are compared, not the shapes of the two arrays.
            if (highERR.Length != lowERR.Length)
            {
                throw new ArgumentException("RiskValues do not match.", "DiseaseRiskCombineLinearMonotonously()");
            }
            baseline = new double[low.GetLength(0), low.GetLength(1)];
            excess = new double[low.GetLength(0), low.GetLength(1)];

            double[] orgMean = od.Means(org);
            // The rates below are excess per unit of mean dose, so each model's excess is treated
            // as proportional to dose.
            for (int i = 0; i < low.GetLength(1); i++) //sample loop
            {
                //mean volume
                double mLow = od.MeanInRange(org, i, 0, transLow); //mean Volume*dose
                // For each sample, dose-weighted volume is taken below transLow, between the two
                // transition points and above transHigh, together with the volume between them.
                double mInterm = od.MeanInRange(org, i, transLow, transHigh);
                double mHigh = od.MeanInRange(org, i, transHigh, 1000);
                //volume in the transition region
                double volInterm = od.VolInRange(org, i, transLow, transHigh);
                for (int j = 0; j < low.GetLength(0); j++) //age loop
                {
                    baseline[j, i] = low[j, i];
                    double relLow = lowERR[j, i] / orgMean[i];
                    double relHigh = highERR[j, i] / orgMean[i];
                    // The low model's value at transLow is compared with the high model's value at
                    // transHigh. If it is not larger, the response is joined as three linear
                    // pieces.
                    if (relLow * transLow <= relHigh * transHigh) //monotonously increasing
                    {
                        // The low slope applies below transLow and the high slope above transHigh.
                        // In between, a straight line runs from relLow*transLow to
                        // relHigh*transHigh, integrated from the dose-weighted volume and volume
                        // of that range.
                        excess[j, i] = 
                            relLow * mLow +
                            relLow * transLow * volInterm + (relHigh * transHigh - relLow * transLow) / (transHigh - transLow) *
                            (mInterm - transLow * volInterm) + 
                            relHigh * mHigh;
                    }
                    else
                    {
                        // A negative high rate sets this age and sample to zero.
                        if (relHigh < 0.0)
                        {
                            excess[j, i] = 0.0;
                            continue;
                        }
                        // The flat level is the geometric mean of the two endpoint values. Each
                        // model is followed until it reaches that level, and the level is held in
                        // between. With relLow = 2, transLow = 1, relHigh = 0.25 and transHigh =
                        // 4, the endpoints are 2 and 1, so split ≈ 1.414. The low line then stops
                        // at 0.707, and the high line takes over from 5.657.
                        double split = Math.Sqrt(relLow * transLow * relHigh * transHigh);
                        double transSplitLow = split / relLow;
                        double transSplitHigh = split / relHigh;
                        double mLowSplit = od.MeanInRange(org, i, 0, transSplitLow); //mean Volume*dose
                        double mHighSplit = od.MeanInRange(org, i, transSplitHigh, 1000);
                        double volInterSplit = od.VolInRange(org, i, transSplitLow, transSplitHigh);
                        excess[j, i] = relLow * mLowSplit + split * volInterSplit + relHigh * mHighSplit;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds the low and high models for the contralateral breast, each with its own sampling, and
    /// joins them.
    /// </summary>
    class DiseaseRiskPASSOSCombinedBreast : DiseaseRiskCombineLinearMonotonously
    {
        public DiseaseRiskPASSOSCombinedBreast(Patient pat, OrganDoses od, BaselineRisks br) : 
            base(pat, od, br, 
            new DiseaseRiskProzesBREAST(pat, od, br), //low dose model
            new DiseaseRiskPASSOShighBreast(pat, od, br), //high dose model
            Organs.Breast_contra, 1, 4)//transition region for contralateral breast is 1 - 4 Gy
        { }
    }
    /// <summary>
    /// Builds the two left-lung models and joins them over their transition range.
    /// </summary>
    class DiseaseRiskPASSOSCombinedLungLeft : DiseaseRiskCombineLinearMonotonously
    {
        public DiseaseRiskPASSOSCombinedLungLeft(Patient pat, OrganDoses od, BaselineRisks br) :
            base(pat, od, br,
            new DiseaseRiskProzesLUNGLeft(pat, od, br), //low dose model
            new DiseaseRiskPASSOShighLungLeft(pat, od, br), //high dose model
            Organs.Lung_left, 0.5, 1)//transition region for left lung is 0.5 - 1 Gy
        { }
    }
    /// <summary>
    /// Builds the two right-lung models and joins them over their transition range.
    /// </summary>
    class DiseaseRiskPASSOSCombinedLungRight : DiseaseRiskCombineLinearMonotonously
    {
        public DiseaseRiskPASSOSCombinedLungRight(Patient pat, OrganDoses od, BaselineRisks br) :
            base(pat, od, br,
            new DiseaseRiskProzesLUNGRight(pat, od, br), //low dose model
            new DiseaseRiskPASSOShighLungRight(pat, od, br), //high dose model
            Organs.Lung_right, 0.5, 1)//transition region for right lung is 0.5 - 1 Gy
        { }
    }

}
