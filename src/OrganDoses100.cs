/*
 * Loads per-organ dose data for the chosen technique and breast side from a semicolon-separated
 * file and turns it into sampled dose tables. The constructor must first fill the gm/gsd
 * dictionaries inherited from OrganDosesCommon, splitting matching rows into the wbi set and the
 * boost set. Only then can it call GenerateDVHs, which reads those dictionaries and builds one
 * table per organ. Each organ carries 101 geometric-mean and 101 geometric-SD values, one pair per
 * dose bin, so every resulting table has 101 rows.
 */
using System;
using Microsoft.VisualBasic.FileIO;

using MathNet.Numerics.Distributions;

namespace PASSOS
{
    class OrganDoses100 : OrganDosesCommon
    {
        public OrganDoses100(UserDoseInput udinp): base(udinp)
        {
            DataReadIn(udinp);
            GenerateDVHs(udinp);
        }

        /// <summary>
        /// Expected row layout: field 0 is an Organs name, field 1 a technique label, field 2 a
        /// side marker, fields 3 to 103 the gm values and fields 104 to 204 the gsd values. Rows
        /// whose first field is not an Organs name, such as a header, are skipped by the TryParse.
        /// </summary>
        protected void DataReadIn(UserDoseInput udinp)
        {
            using (TextFieldParser parser = new TextFieldParser("data/WholeBodyOrganDoses.csv"))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(";");

                while (!parser.EndOfData)
                {
                    string[] currentRow = parser.ReadFields();
                    if (Enum.TryParse(currentRow[0], out Organs currentOrgan))
                    {
                        bool isBoost = false;

                        // Inside a switch, continue applies to the while loop, so it drops the
                        // row. Boost_Tangential rows count as boost data for every base technique
                        // except IMRTRostock, and Boost_IMRT rows count only for IMRTRostock. Rows
                        // naming the base technique itself, NoWedges for NoWedgesRostock, or
                        // Wedges for SIB fill the wbi set. Any other label is ignored.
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

                        // Rows marked left are kept only when udinp.Left is true, and rows marked
                        // right only when it is false. Rows with "~" or any other marker are kept
                        // for either side.
                        if (currentRow[2] == "~" || ((currentRow[2] != "left" || udinp.Left) && (currentRow[2] != "right" || !udinp.Left)))
                        {
                            double[] gm = new double[101];
                            double[] gsd = new double[101];

                            for (int d = 0; d < 101; d++)
                            {
                                // For example, d = 0 reads columns 3 and 104, and d = 100 reads
                                // columns 103 and 204.
                                int gmPos = 3 + d;
                                int gsdPos = 104 + d;
                                try
                                {
                                    gm[d] = Convert.ToDouble(currentRow[gmPos]);
                                    gsd[d] = Convert.ToDouble(currentRow[gsdPos]);
                                }
                                catch (FormatException)
                                {
                                    throw new ArgumentException("Could not convert" + currentRow[gmPos] + " or " + currentRow[gsdPos] + "to double.", "OrganDosesByMean.DataReadIn()");
                                }
                                catch (InvalidCastException)
                                {
                                    throw new ArgumentException("Could not convert" + currentRow[gmPos] + " or " + currentRow[gsdPos] + "to double.", "OrganDosesByMean.DataReadIn()");
                                }
                            }

                            if (isBoost)

                            {
                                // Each organ may appear at most once per set after filtering, so a
                                // second matching row for the same organ throws instead of
                                // overwriting the first.
                                if (gm_boost.ContainsKey(currentOrgan) | gsd_boost.ContainsKey(currentOrgan))
                                {
                                    throw new ArgumentException("There is already the gm or gsd data for organ " + currentOrgan.ToString() + ".", "OrganDoses100.DataReadIn()");
                                }
                                gm_boost.Add(currentOrgan, gm);
                                gsd_boost.Add(currentOrgan, gsd);
                            }
                            else
                            {
                                if (gm_wbi.ContainsKey(currentOrgan) | gsd_wbi.ContainsKey(currentOrgan))
                                {
                                    throw new ArgumentException("There is already the gm or gsd data for organ " + currentOrgan.ToString() + ".", "OrganDoses100.DataReadIn()");
                                }
                                gm_wbi.Add(currentOrgan, gm);
                                gsd_wbi.Add(currentOrgan, gsd);
                            }
                        }
                    }

                    
                } //while (!TextParser.EndOfData) 
            } // closing statement for textparser
        } //DataReadIn

    } //class

}///namespace
