using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootReachesTheMainMenuWithItsLanguageMusicAndBackdropIsland()
    {
        Boot.Start();

        Assert.Equal(0, Host.exceptions);
        Assert.Equal("中文", GameObject.Find("LANGUAGE").GetComponent<UILabel>().text);
        Assert.NotNull(GameObject.Find("main_menu"));
        Assert.Contains(SFX.instance.sources, s => s.isPlaying && s.clip.name == "adventure");
        Assert.True(IslandGenerator.instance.RawIslandData.size > 0);
    }
}
