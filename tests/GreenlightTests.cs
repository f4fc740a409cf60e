using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GreenlightTests
{
    public GreenlightTests()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
    }

    [Fact]
    public void VoteOpensTheAddressAndThePromptStaysGoneOnLaterStarts()
    {
        var prompt = new GameObject("Greenlight Button");
        var greenlight = prompt.AddComponent<Greenlight>();
        Host.Step();
        Assert.True(prompt);

        greenlight.VOTE();
        Host.Step();
        Assert.Contains("197015198", Application.openedURLs[Application.openedURLs.Count - 1]);
        Assert.Equal(1, PlayerPrefs.GetInt("gl"));
        Assert.False(prompt);

        Host.Reset();
        PlayerPrefs.Reload();
        var later = new GameObject("Greenlight Button");
        later.AddComponent<Greenlight>();
        Host.Step();
        Assert.False(later);
    }
}
