/*
 * Checks a first launch from empty saved data: the menu's default labels, the tutorial and banner
 * ad, where the menu character and block stand and the sound icon. Then it checks that skipping
 * the tutorial keeps it away after a restart, with coins still at 500.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void NewUserSeesTheMainMenuAndTheTutorialOnlyOnce()
    {
        string screen = Run("show");

        Assert.Equal("500", TextOf("maincoin_text"));
        Assert.Equal("3", TextOf("mainticket_text"));
        Assert.Equal("3Block", TextOf("mainmode_text"));
        Assert.Equal("0", TextOf("CharBestScore"));
        Assert.True(Shown("Tutorial"));
        Assert.Contains("[ad] banner", Printed);
        Assert.Contains("Character1(Clone) at (0, -1)", screen);
        Assert.Contains("Block(Clone) at (0, -2)", screen);
        Run("click OptionBtn");
        Assert.Equal("Image/Sound/on", GameObject.Find("SoundImage").GetComponent<Image>().sprite.name);

        Run("click SkipBtn");
        Restart();

        Assert.False(Shown("Tutorial"));
        Assert.Equal("500", TextOf("maincoin_text"));
    }
}
