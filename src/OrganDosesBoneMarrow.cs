/*
 * Loads the red bone marrow dose data for the chosen technique and stores it under Organs.RBM as
 * either wbi or boost data. It then calls the inherited GenerateDVHs to sample dose tables from
 * that data. Unlike the per-organ files, this file gives each entry as a pair of rows: the gm row
 * followed directly by its gsd row. Each row holds 1001 values, so the RBM table has 1001 dose-bin
 * rows. The read step must finish before GenerateDVHs runs, because GenerateDVHs only sees what is
 * already in the dictionaries.
 */
using System;
using Microsoft.VisualBasic.FileIO;

using MathNet.Numerics.Distributions;

namespace PASSOS
{
    class OrganDosesBoneMarrow : OrganDosesCommon
    {
        public OrganDosesBoneMarrow(UserDoseInput udinp) : base(udinp)
        {     
            DataReadIn(udinp);
            GenerateDVHs(udinp);
        }

        protected void DataReadIn(UserDoseInput udinp)
        {
            string filename = "data/RBMDoses.csv";
            using (TextFieldParser parser = new TextFieldParser(filename))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(";");

                while (!parser.EndOfData)
                {
                    //resetting all columns and not doing anything in cases othr than those matching the technique
                    string[] currentRow = parser.ReadFields();
                    // Only rows with at least 1003 fields and a non-empty first field can start an
                    // entry: field 0 is the technique label and fields 2 to 1002 hold the 1001 gm
                    // values.
                    if (currentRow.Length >= 1003 && currentRow[0] != "")
                    {
                        bool isBoost = false;
                        // The technique rules match the organ files, but the label here sits in
                        // field 0. A continue skips just this row without consuming a second row.
                        switch (currentRow[0])
                        {
                            case "Boost_Tangential":
                                if (udinp.Technique.BaseTechnique != "IMRTRostock") { isBoost = true; }
                                else { continue; }
                                break;
                            case "Boost_IMRT":
                                if (udinp.Technique.BaseTechnique == "IMRTRostock") { isBoost = true; }
                                else { continue; }
                                break;
                            case string _ when (currentRow[0] == udinp.Technique.BaseTechnique):
                            case string _ when (currentRow[0] == "NoWedges" && udinp.Technique.BaseTechnique == "NoWedgesRostock"):
                            case string _ when (currentRow[0] == "Wedges" && udinp.Technique.BaseTechnique == "SIB"):
                                break;
                            default:
                                continue;
                        }
                       
                        double[] gm = new double[1001];
                        double[] gsd = new double[1001];

                        // The gsd row must directly follow its gm row. If the file ends right
                        // after a matching gm row, this throws instead of leaving RBM without gsd
                        // data.
                        if (parser.EndOfData)
                        {
                            throw new ArgumentException("There are no gsd values in file " + filename, "OrganDosesBoneMarrow.DataReadIn()");
                        }
                        // Reading the partner row here also moves the parser past it, so the next
                        // loop pass starts at the row after the pair.
                        string[] nextRow = parser.ReadFields();

                        for (int d = 0; d < 1001; d++)
                        {
                            // The gm row and the gsd row share the same column positions: d = 0
                            // reads column 2 of both, and d = 1000 reads column 1002.
                            int gmPos = 2 + d;
                            try
                            {
                                gm[d] = Convert.ToDouble(currentRow[gmPos]);
                                gsd[d] = Convert.ToDouble(nextRow[gmPos]);
                            }
                            catch (FormatException)
                            {
                                throw new ArgumentException("Could not convert" + currentRow[gmPos] + " or " + nextRow[gmPos] + "to double.", "OrganDosesByMean.DataReadIn()");
                            }
                            catch (InvalidCastException)
                            {
                                throw new ArgumentException("Could not convert" + currentRow[gmPos] + " or " + nextRow[gmPos] + "to double.", "OrganDosesByMean.DataReadIn()");
                            }
                        }

                        if (isBoost)

                        {
                            // Only one boost entry and one wbi entry may match the chosen
                            // technique. A second match throws.
                            if (gm_boost.ContainsKey(Organs.RBM) | gsd_boost.ContainsKey(Organs.RBM))
                            {
                                throw new ArgumentException("There is already the gm or gsd data for RBM.", "OrganDosesBoneMarrow.DataReadIn()");
                            }
                            gm_boost.Add(Organs.RBM, gm);
                            gsd_boost.Add(Organs.RBM, gsd);
                        }
                        else
                        {
                            if (gm_wbi.ContainsKey(Organs.RBM) | gsd_wbi.ContainsKey(Organs.RBM))
                            {
                                throw new ArgumentException("There is already the gm or gsd data for RBM.", "OrganDosesBoneMarrow.DataReadIn()");
                            }
                            gm_wbi.Add(Organs.RBM, gm);
                            gsd_wbi.Add(Organs.RBM, gsd);
                        }

                    }
                } //while (!TextParser.EndOfData) 
            } // closing statement for textparser
        } //DataReadIn


    } //class

}///namespace
