/*
 * Loads a single geometric mean and geometric SD per organ for the chosen technique and side,
 * instead of a full per-bin curve. It stores each as a one-element array, so the tables later made
 * by GenerateDVHs have one row per organ. After the file it adds a Zero_Dose organ to both sets.
 * The inherited GenerateDVHs then samples from whatever the dictionaries hold once DataReadIn
 * finishes, so the read must come first.
 */
using System;
using Microsoft.VisualBasic.FileIO;

using MathNet.Numerics.Distributions;

namespace PASSOS
{
    class OrganDosesMeanOnly : OrganDosesCommon
    {
        public OrganDosesMeanOnly(UserDoseInput udinp): base(udinp)
        {
            DataReadIn(udinp);
            GenerateDVHs(udinp);
        }

        protected void DataReadIn(UserDoseInput udinp)
        {
            using (TextFieldParser parser = new TextFieldParser("data/EstimatedOrganDoses.csv"))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(";");

                while (!parser.EndOfData)
                {
                    string[] currentRow = parser.ReadFields();
                    // A row counts only if it has at least five fields and its first field names
                    // an Organs value. Fields 1 and 2 are the technique label and side marker, and
                    // fields 3 and 4 are gm and gsd.
                    if (currentRow.Length >= 5 && Enum.TryParse(currentRow[0], out Organs currentOrgan))
                    {
                        bool isBoost = false;
                        // As in the other loaders, continue skips the row. Boost_Tangential and
                        // Boost_IMRT rows become boost data depending on whether the base
                        // technique is IMRTRostock. Rows naming the base technique, or
                        // NoWedges/Wedges for NoWedgesRostock/SIB, become wbi data.
                        switch (currentRow[1])
                        {
                            case "Boost_Tangential":
                                if (udinp.Technique.BaseTechnique != "IMRTRostock") { isBoost = true; }
                                else { continue; }
                                break;
                            case "Boost_IMRT":
                                if (udinp.Technique.BaseTechnique == "IMRTRostock") { isBoost = true; }
                                else { continue; }
                                break;
                            case string _ when (currentRow[1] == udinp.Technique.BaseTechnique):
                            case string _ when (currentRow[1] == "NoWedges" && udinp.Technique.BaseTechnique == "NoWedgesRostock"):
                            case string _ when (currentRow[1] == "Wedges" && udinp.Technique.BaseTechnique == "SIB"):
                                break;
                            default:
                                continue;
                        }

                        // Rows marked left apply only to left-sided input and rows marked right
                        // only to right-sided input. Rows marked "~" or anything else apply to
                        // both sides.
                        if (currentRow[2] == "~" || ((currentRow[2] != "left" || udinp.Left) && (currentRow[2] != "right" || !udinp.Left)))
                        {
                            double gm = 0;
                            double gsd = -1;
                            try
                            {
                                gm = Convert.ToDouble(currentRow[3]);
                                gsd = Convert.ToDouble(currentRow[4]);
                            }
                            catch (FormatException)
                            {
                                throw new ArgumentException("Could not convert" + currentRow[3] + " or " + currentRow[4] + "to double.","OrganDosesByMean.DataReadIn()");
                            }
                            catch (InvalidCastException)
                            {
                                throw new ArgumentException("Could not convert" + currentRow[3] + " or " + currentRow[4] + "to double.", "OrganDosesByMean.DataReadIn()");
                            }

                            if (isBoost)
                            {
                                // A second matching row for the same organ in the same set throws
                                // rather than replacing the first.
                                if (gm_boost.ContainsKey(currentOrgan) | gsd_boost.ContainsKey(currentOrgan))
                                {
                                    throw new ArgumentException("There is already the gm or gsd data for organ " + currentOrgan.ToString() + ".", "OrganDosesByMean.DataReadIn()");
                                }
                                gm_boost.Add(currentOrgan, new double[] { gm });
                                gsd_boost.Add(currentOrgan, new double[] { gsd }); 
                            }
                            else
                            {
                                if (gm_wbi.ContainsKey(currentOrgan) | gsd_wbi.ContainsKey(currentOrgan))
                                {
                                    throw new ArgumentException("There is already the gm or gsd data for organ " + currentOrgan.ToString() + ".", "OrganDosesByMean.DataReadIn()");
                                }
                                gm_wbi.Add(currentOrgan, new double[] { gm });
                                gsd_wbi.Add(currentOrgan, new double[] { gsd });
                            }
                        }

                    } //if for splitting lines
                }//while (!TextParser.EndOfData) 
            } // closing statement for textparser

            //adding Zero_Dose
            gm_wbi.Add(Organs.Zero_Dose, new double[1]);
            // Zero_Dose has gm 0 and gsd 1, so ln(1) = 0 and every sample is 0·pdr·e^0 = 0, with
            // or without boost. It is added after the file, so a matching Zero_Dose row in the
            // file would make these Add calls throw on the duplicate key.
            gsd_wbi.Add(Organs.Zero_Dose, new double[] { 1 });

            gm_boost.Add(Organs.Zero_Dose, new double[1]);
            gsd_boost.Add(Organs.Zero_Dose, new double[] { 1 });

        } //DataReadIn



    } //class

}///namespace
