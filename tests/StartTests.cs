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
        AudioSource music = SFX.instance.sources.Find(s => s.isPlaying && s.clip.name == "adventure");
        Assert.Equal(SFX.instance.CLIP.Find(c => c.CLIP == music.clip).Volume, music.volume);
        Assert.True(IslandGenerator.instance.RawIslandData.size > 0);
    }
}
