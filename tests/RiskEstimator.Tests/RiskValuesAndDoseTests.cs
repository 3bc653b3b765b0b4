using System;
using PASSOS;
using Xunit;

namespace RiskEstimator.Tests
{
    public class RiskValuesAndDoseTests
    {
        [Fact]
        public void LarAccumulatesSurvivalWeightedExcessWithinTheAgeRange()
        {
            RiskValues rv = new RiskValues(60, new double[,] { { 0.01 }, { 0.01 } }, new double[,] { { 0.001 }, { 0.001 } });
            double[,] survival = { { 1.0 }, { 0.9 } };

            // Only row 0 lies before age 61: 0.001 × survival 1.0.
            Assert.Equal(0.001, rv.LAR(survival, 61)[0], 12);
            // Both rows count: 0.001 × 1.0 + 0.001 × 0.9 = 0.0019.
            Assert.Equal(0.0019, rv.LAR(survival, 62)[0], 12);
            // The end age must lie after the start age and at most one year per row past it (60 +
            // 2 = 62), so 60 and 63 are rejected.
            Assert.Throws<ArgumentException>(() => rv.LAR(survival, 60));
            Assert.Throws<ArgumentException>(() => rv.LAR(survival, 63));
        }

        [Fact]
        public void YllCountsSurvivingYearsAfterTheFirstExcess()
        {
            RiskValues rv = new RiskValues(60, new double[2, 1], new double[,] { { 0.01 }, { 0.01 } });

            // Row 0 adds nothing; row 1 adds 1 - exp(-0.01).
            Assert.Equal(1 - Math.Exp(-0.01), rv.YLL(new double[,] { { 1.0 }, { 1.0 } })[0], 12);
        }

        [Fact]
        public void DoseAndVolumeInRangesAddUpToTheWholeOrgan()
        {
            OrganDoses od = new OrganDoses();
            od.AddOrganDose(Organs.Heart, new double[,] { { 1 }, { 2 }, { 3 }, { 4 }, { 5 } });

            // Trapezoid over the quantiles: (15 - (1 + 5) / 2) / 4.
            Assert.Equal(3.0, od.Mean(Organs.Heart, 0), 12);
            // Doses 1 to 5 sit at volume steps of 0.25, so the range 0 to 2.5 takes the first
            // quarter and half the next.
            Assert.Equal(0.625, od.MeanInRange(Organs.Heart, 0, 0, 2.5), 12);
            // The two ranges meet at 2.5 without overlap, so they split the whole mean.
            Assert.Equal(od.Mean(Organs.Heart, 0),
                od.MeanInRange(Organs.Heart, 0, 0, 2.5) + od.MeanInRange(Organs.Heart, 0, 2.5, 1000), 12);
            Assert.Equal(0.375, od.VolInRange(Organs.Heart, 0, 0, 2.5), 12);
            Assert.Equal(1.0, od.VolInRange(Organs.Heart, 0, 0, 2.5) + od.VolInRange(Organs.Heart, 0, 2.5, 1000), 12);
            // A range wholly above the highest dose, 5, gives exactly zero.
            Assert.Equal(0.0, od.MeanInRange(Organs.Heart, 0, 10, 1000));
            Assert.Equal(0.0, od.VolInRange(Organs.Heart, 0, 10, 1000));
        }
    }
}
