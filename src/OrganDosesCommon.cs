/*
 * Holds the per-organ gm/gsd arrays that subclasses read from files and samples them into dose
 * tables. A subclass constructor passes through the base constructor, which creates four empty
 * dictionaries. The subclass then fills those dictionaries and calls GenerateDVHs. For each organ
 * in the wbi set, GenerateDVHs draws SampleSize log-normal samples and adds the finished table to
 * the inherited dvh under that organ.
 */
using System;
using System.Collections.Generic;
using MathNet.Numerics.Distributions;


namespace PASSOS
{
    abstract class OrganDosesCommon : OrganDoses
    {
        protected Dictionary<Organs, double[]> gm_wbi;
        protected Dictionary<Organs, double[]> gsd_wbi;

        protected Dictionary<Organs, double[]> gm_boost;
        protected Dictionary<Organs, double[]> gsd_boost;

        public OrganDosesCommon(UserDoseInput udinp)

        {
            gm_wbi = new Dictionary<Organs, double[]>();
            gsd_wbi = new Dictionary<Organs, double[]>();
            gm_boost = new Dictionary<Organs, double[]>();
            gsd_boost = new Dictionary<Organs, double[]>();
        }

        protected void GenerateDVHs(UserDoseInput udinp)
        {
            double pdr = udinp.Technique.PrescribedDoseRatio;

            foreach (Organs key in gm_wbi.Keys)
            {
                 gm_wbi.TryGetValue(key, out double[] gmwbi);
                gsd_wbi.TryGetValue(key, out double[] gsdwbi);
                gm_boost.TryGetValue(key, out double[] gmboost);
                gsd_boost.TryGetValue(key, out double[] gsdboost);

                // Rows are dose bins, and columns are samples, one per SampleSize.
                double[,] newTable = new double[gmwbi.Length, udinp.SampleSize];
                // Normal built from a random source alone is the standard normal, with mean 0 and
                // standard deviation 1.
                Normal normwbi = new Normal(rand);
                Normal normboost = new Normal(rand);
                double[] lognwbi = new double[gsdwbi.Length];
                double[] lognboost = new double[gsdboost.Length];

                for (int d = 0; d < gsdwbi.Length; d++)
                {
                    lognwbi[d] = Math.Log(gsdwbi[d]);
                    lognboost[d] = Math.Log(gsdboost[d]);
                }

                for (int s = 0; s < udinp.SampleSize; s++)
                {
                    // One draw per sample is shared by every dose bin, so all bins of a sample
                    // move together. The boost draw is separate from the wbi draw.
                    double wbi = normwbi.Sample();
                    double bst = normboost.Sample();
                    for (int d = 0; d < gsdwbi.Length; d++)
                    {
                        // The value is gm·pdr·gsd^z. For example, gm = 2, pdr = 1, gsd = 1.5 and z
                        // = 1 give 2·1·1.5 = 3, while z = 0 gives the geometric mean 2.
                        newTable[d, s] = gmwbi[d] * pdr * Math.Exp(wbi * lognwbi[d]);
                    }

                    // The boost contribution is sampled every time but added on top of the wbi
                    // dose only when the input asks for a boost.
                    if (udinp.Boost)
                    {
                        for (int d = 0; d < gsdwbi.Length; d++)
                            newTable[d, s] += gmboost[d] * pdr * Math.Exp(bst * lognboost[d]);
                    }
                }

                dvh.Add(key, newTable);
            }
        }
       
    } //close class

}//close namespace
