using System.IO;
using GalmeLin;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UtilsTests
{
    [Fact]
    public void LastScoresKeepTenSlotsNewestFirst()
    {
        PlayerPrefs.path = Path.GetTempFileName();

        for (int i = 0; i < 10; i++)
        {
            PlayerPrefs.SetInt("scores" + i, 10 - i);
        }

        int[] slots = Utils.LastScores("scores", 42);
        Assert.Equal(new[] { 42, 10, 9, 8, 7, 6, 5, 4, 3, 2 }, slots);

        Utils.SetLastScores("scores", 7);
        Assert.Equal(7, PlayerPrefs.GetInt("scores0", 0));
        Assert.Equal(42, PlayerPrefs.GetInt("scores1", 0));
        Assert.Equal(3, PlayerPrefs.GetInt("scores9", 0));
    }
}
