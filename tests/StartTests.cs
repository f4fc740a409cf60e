/*
 * Boots the game fresh and checks the main menu state: Host recorded no exceptions, the language
 * label is set, the menu object exists, the music plays at its clip's listed volume, and island
 * data is loaded. It then checks that the music setting scales the volume of a clip started
 * afterward.
 */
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
        float volume = SFX.instance.CLIP.Find(c => c.CLIP == music.clip).Volume;
        Assert.Equal(volume, music.volume);
        Assert.True(IslandGenerator.instance.RawIslandData.size > 0);

        // Music begun at half the music setting plays at half, and stopped in the menu it fades out.
        PlayerPrefs.SetFloat("options_music", 0.5f);
        SFX.instance.StopClip("adventure");
        // The wait gives the stopped clip time to fade out before the check.
        Program.Command("wait 3");
        Assert.False(SFX.instance.IsPlaying("adventure"));
        SFX.instance.PlaySound("adventure", true, Vector3.zero);
        Program.Command("wait 0.5");
        Assert.Equal(volume * 0.5f, SFX.instance.sources.Find(s => s.isPlaying && s.clip.name == "adventure").volume, 3);
    }
}
