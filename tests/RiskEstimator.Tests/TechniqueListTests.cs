using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PASSOS;
using Xunit;

namespace RiskEstimator.Tests
{
    /// <summary>
    /// Tests that read or write data/Techniques.csv share this collection, so they never run at
    /// the same time.
    /// </summary>
    [CollectionDefinition("Techniques file")]
    public class TechniquesFileCollection
    {
    }

    [Collection("Techniques file")]
    public class TechniqueListTests
    {
        [Fact]
        public void WrittenTechniquesAreReadBackAndUnlistedOnesLeftOutOfTheMainList()
        {
            // Path relative to the working directory, the same file the application reads.
            string file = "data/Techniques.csv";
            // Kept so the finally block can put the file back for the other tests.
            string original = File.ReadAllText(file);
            try
            {
                // True also reads the unlisted techniques.
                ObservableCollection<Technique> techniques = UserDataContext.ReadInTechniques(true);
                // Listed is false, so the main list must leave this technique out.
                techniques.Add(new Technique("Own SIB", "SIB", 1.2, true, false, "own text", false, true, 2.0, 0.5, 1.5, 0.75));
                UserDataContext.WriteTechniques(techniques);

                ObservableCollection<Technique> all = UserDataContext.ReadInTechniques(true);
                // Writing keeps the order, so the added technique comes back last.
                Assert.Equal(techniques.Select(t => t.Name), all.Select(t => t.Name));
                Technique own = all.Last();
                Assert.Equal(("Own SIB", "SIB", 1.2, true, false, "own text"),
                    (own.Name, own.BaseTechnique, own.PrescribedDoseRatio, own.Boost, own.BoostOptional, own.Description));
                Assert.Equal((false, true, 2.0, 0.5, 1.5, 0.75),
                    (own.Listed, own.Editable, own.HeartDoseFactor, own.IpsiLungDoseFactor, own.ContrLungDoseFactor, own.ContrBreastDoseFactor));

                // False leaves out unlisted techniques, here only the added one.
                ObservableCollection<Technique> listed = UserDataContext.ReadInTechniques(false);
                Assert.Equal(all.Count - 1, listed.Count);
                Assert.DoesNotContain(listed, t => t.Name == "Own SIB");
            }
            finally
            {
                File.WriteAllText(file, original);
            }
        }
    }
}
