/*
 * Drives the main menu's lists through clicks, key presses and direct edits of the saved data, and
 * checks what each button shows, charges, unlocks, selects and saves. Most tests start with
 * SkipBtn to clear the tutorial, then compare labels, shown objects and Data fields. Restart then
 * confirms the choice was written to saved data. The helpers read the live scene: On tests a named
 * child under a named object, Shaking reads the prize box animator, and ParentOf finds which
 * button the Check(Clone) marker sits under.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Colour that `show` prints for the marked entry; unmarked entries print other colours, such
    /// as #646464 for an unselected tile button.
    /// </summary>
    const string Marked = "#C86464";

    // A child of a shown object is shown (LockPanel, cost, checkImage repeat in each entry).
    private static bool On(string parent, string child) =>
        GameObject.Find(parent)?.transform.FindChild(child)?.gameObject.activeInHierarchy == true;

    /// <summary>
    /// Reads the shake flag on the prize box's animator; a paid box sets it and a refused one
    /// leaves it off.
    /// </summary>
    private static bool Shaking => GameObject.Find("GachaBox").GetComponent<Animator>().GetBool("shake");

    /// <summary>
    /// Name of the object directly above the named one, used to see which button the Check(Clone)
    /// marker was moved under; a missing name throws a NullReferenceException.
    /// </summary>
    private static string ParentOf(string name) => GameObject.Find(name).transform.parent.gameObject.name;

    [Fact]
    public void CharacterListShowsEachStateAndAnOwnedOneIsSelectedAndSaved()
    {
        // characterLock is offset by two from the character numbers (index 20 is Char22, index 3
        // is Char5 below), while CharacterBestScore is offset by one (index 21 is Char22), so this
        // owns Char22 with a best of 7.
        Data.characterLock[20] = true; Data.SaveCharacterLock(20);
        Data.CharacterBestScore[21] = 7; Data.SaveCharacterBestScore(21);
        // The gauges below read this total; 0.86 matches 6000 of the 7000 that HiddenChar3 needs
        // in the hidden-character test.
        Data.TotalScore = 6000;

        Run("click SkipBtn", "click CharacterBtn");
        // Char1 is selected on a fresh start, so it carries the mark.
        Assert.Contains("Char1 " + Marked, Run("show Char1"));
        // A locked entry shows its LockPanel and cost and no check; an owned one (Char22) shows
        // the check and hides both.
        Assert.True(On("Char2", "LockPanel") && On("Char2_Btn", "cost") && !On("Char2_Btn", "checkImage"));
        Assert.True(!On("Char22", "LockPanel") && !On("Char22_Btn", "cost") && On("Char22_Btn", "checkImage"));
        string gauges = Run("show Gauge_1", "show Gauge_2", "show Gauge_3");
        Assert.Contains("GaugeText \"5000\"", gauges);
        Assert.True(gauges.Contains("fill 0.6") && gauges.Contains("fill 0.86"));

        // Clicking an owned entry selects it: the mark moves, the menu character is swapped and
        // the best-score label switches to that character's score.
        Run("click Char22_Btn");
        Assert.Contains("Char22 " + Marked, Run("show Char22"));
        Assert.DoesNotContain(Marked, Run("show Char1"));
        Assert.True(Shown("Character22(Clone)") && !Shown("Character1(Clone)"));
        Assert.Equal("7", TextOf("CharBestScore"));

        // The selection is saved, so Char22 and its best of 7 return after Restart; choosing Char1
        // again sets CharacterNum to 1 and shows a best of 0.
        Restart();
        Assert.True(Shown("Character22(Clone)"));
        Assert.Equal("7", TextOf("CharBestScore"));
        Run("click CharacterBtn", "click Char1_Btn");
        Assert.Equal(1, Data.CharacterNum);
        Assert.Equal("0", TextOf("CharBestScore"));
    }

    [Fact]
    public void LockedCharacterNeedsNetworkSignInAndAPaidStore()
    {
        Run("click SkipBtn", "click CharacterBtn");
        // A locked paid character first needs the network (forced off here through GAME_NETWORK),
        // then sign-in; tap closes each message popup before the next click.
        Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
        Run("click Char5_Btn");
        Assert.Equal("네트워크가\n 연결되지않았습니다", TextOf("SimpleText"));
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
        Run("tap", "click Char5_Btn");
        Assert.Equal("로그인 필요", TextOf("SimpleText"));

        Run("tap", "click LoginBtn");
        // Signed in, an unpaid purchase reports "not paid", opens no popup and leaves Char5 locked
        // (characterLock[3]).
        Assert.Contains("purchase of product 5 not paid", Run("click Char5_Btn"));
        Assert.False(Shown("SimplePopup") || Shown("SelectPopup"));
        Assert.True(On("Char5", "LockPanel") && !Data.characterLock[3]);

        // Once purchases pay, the same click unlocks Char5, checks its button and offers a save;
        // the unlock survives Restart.
        Purchaser.Instance.SetPaidForTest(true);
        Run("click Char5_Btn");
        Assert.True(!On("Char5", "LockPanel") && On("Char5_Btn", "checkImage"));
        Assert.Equal("게임을\n저장하시겠습니까?\n(추천)", TextOf("SelectText"));
        Restart();
        Assert.True(Data.characterLock[3]);
    }

    [Fact]
    public void HiddenCharacterUnlocksAtItsGoalIsRevealedThenSelected()
    {
        // One point short of the goal shown on Question3_Btn; HiddenChar3 and HiddenChar2 both
        // refuse at this total.
        Data.TotalScore = 6999;
        Run("click SkipBtn", "click CharacterBtn", "click Question3_Btn");
        Assert.Equal("총점 7000점 달성", TextOf("SimpleText"));
        foreach (string k in new[] { "3", "2" })
            Assert.Contains("조건 미달성", Run("tap", "click HiddenChar" + k + "_Btn", "show SimpleText"));
        // HiddenChar k maps to Char(33 + k) and hiddenCharacterLock[k - 1]: HiddenChar3 is Char36
        // and index 2, HiddenChar1 is Char34 and CharacterNum 34.
        Assert.True(On("Char36", "LockPanel") && !Data.hiddenCharacterLock[2]);

        // HiddenChar1's condition is already met, so the first click reveals it full-screen in
        // place of the list, a tap returns to the list with it unlocked, and only the second click
        // selects it.
        Run("tap", "click HiddenChar1_Btn");
        Assert.True(Shown("HiddenCharacter1(Clone)") && !Shown("CharacterList"));
        Run("tap");
        Assert.True(!Shown("HiddenCharacter1(Clone)") && Shown("CharacterList"));
        Assert.True(!On("Char34", "LockPanel") && On("HiddenChar1_Btn", "checkImage"));

        Run("click HiddenChar1_Btn");
        Assert.Equal(34, Data.CharacterNum);
        Assert.True(Shown("HiddenCharacter1(Clone)") && !Shown("Character1(Clone)"));
        Restart();
        Assert.True(Shown("HiddenCharacter1(Clone)"));
        // The goal is met exactly at 7000, and a met goal unlocks without a popup.
        Data.TotalScore = 7000;
        Run("click CharacterBtn", "click HiddenChar3_Btn");
        Assert.True(Data.hiddenCharacterLock[2] && !Shown("SimplePopup"));
    }

    [Fact]
    public void PetIsBoughtWithTicketsSelectedOnThePreviewAndSaved()
    {
        // Pet1 is bought with the 3 starting tickets on the first click, leaving 0.
        Run("click SkipBtn", "click PetBtn", "click Pet1_Btn");
        Assert.Equal("0", TextOf("mainticket_text"));
        Assert.True(!On("Pet1", "LockPanel") && On("Pet1_Btn", "checkImage"));

        // A second click on an owned pet selects it, marking the entry and adding an indented Pet
        // child under the menu character, which Restart keeps.
        Run("click Pet1_Btn");
        Assert.Contains("Pet1 " + Marked, Run("show Pet1"));
        Assert.Contains("    Pet at", Run("show Character1(Clone)"));
        Restart();
        Assert.Contains("    Pet at", Run("show Character1(Clone)"));

        // Pet0_Btn clears the pet: no Pet object is shown, before or after Restart.
        Run("click PetBtn", "click Pet0_Btn");
        Assert.False(Shown("Pet"));
        Restart();
        Assert.False(Shown("Pet"));
    }

    [Fact]
    public void EachPetCostsItsTicketsAndTooFewAreRefused()
    {
        // Ticket cost of pet n, read as cost[n - 1].
        int[] cost = { 3, 3, 5, 3, 5, 5, 5, 5, 5, 5, 5 };
        Run("click SkipBtn", "click PetBtn");
        for (int n = 1; n <= 11; n++)
        {
            // One ticket short is refused with the LockPanel kept; the exact cost then buys it and
            // leaves 0, e.g. Pet3 refuses 4 tickets and takes 5.
            Data.Ticket = cost[n - 1] - 1;
            Run("click Pet" + n + "_Btn");
            Assert.True(TextOf("SimpleText") == "티켓 부족" && On("Pet" + n, "LockPanel"), "pet " + n);
            Data.Ticket = cost[n - 1];
            // tap dismisses the refusal popup before the retry.
            Run("tap", "click Pet" + n + "_Btn");
            Assert.False(On("Pet" + n, "LockPanel"));
            Assert.Equal("0", TextOf("mainticket_text"));
        }
    }

    [Fact]
    public void OnlyTheSetPairsShowTheSetPanel()
    {
        // (character, pet) pairs that each form a set.
        var pairs = new[] { (10, 3), (17, 2), (19, 6), (24, 7), (27, 8), (22, 10), (9, 11) };
        // Every character with a lock entry and every pet is owned, so each click below selects
        // instead of buying.
        for (int i = 0; i < 32; i++) Data.characterLock[i] = true;
        for (int i = 0; i < 11; i++) Data.petLock[i] = true;
        Run("click SkipBtn");
        foreach (var (c, p) in pairs)
        {
            Run("click CharacterBtn", "click Char" + c + "_Btn", "click PetBtn", "click Pet" + p + "_Btn");
            Assert.True(Shown("SetPanel"), c + "+" + p);
            // p % 11 + 1 is the next pet, wrapping 11 to 1; none of these is paired with the same
            // character in the list, so the panel goes away.
            Run("click Pet" + (p % 11 + 1) + "_Btn");
            Assert.False(Shown("SetPanel"));
            Run("click PetBtn");
        }
    }

    [Fact]
    public void TileButtonMarksLoadsAndSavesTheSetAndMapsChangeTheImages()
    {
        // Picking tile set 2 marks its button, leaves the others at #646464 and reloads
        // Game.BlockList with sprites named by set and type, so entry 0 is TileSet_2_0.
        Run("click SkipBtn", "click TileBtn", "click Tile2_Btn");
        string list = Run("show TileList");
        Assert.Contains("Tile2_Btn " + Marked, list);
        Assert.Contains("Tile3_Btn #646464", list);
        Assert.Equal("TileSet_2_0", Game.BlockList[0].name);
        // blockType 2 and the loaded sprites survive Restart.
        Restart();
        Assert.Equal(2, Data.blockType);
        Assert.Equal("TileSet_2_0", Game.BlockList[0].name);

        // Map buttons swap the background and the menu block's sprite: map 2 uses the circle
        // block, map 1 the cloud.
        Run("click TileBtn", "click Map2_Btn");
        Assert.Contains("sprite Map/2", Run("show BackGround"));
        Assert.Contains("sprite Block/Circle", Run("show Block(Clone)"));
        Run("click Map1_Btn");
        Assert.Contains("sprite Map/1", Run("show BackGround"));
        Assert.Contains("sprite Block/Cloud/1", Run("show Block(Clone)"));
    }

    [Fact]
    public void ModeButtonsSetTheLabelAndTheMarkAndAreSaved()
    {
        Run("click SkipBtn", "click ModeBtn");
        // On a fresh start the marker sits under 3BlockBtn.
        Assert.Contains("3BlockBtn [button]\n    Check(Clone)", Run("show ModeList"));
        // Each click moves the marker under the clicked button and sets the mode label; the list
        // returns to 3Block and ends on Fog, which Restart keeps.
        foreach (var (button, label) in new[] { ("5BlockBtn", "5Block"), ("FogBtn", "Fog"), ("InvisualBtn", "Invisual"), ("3BlockBtn", "3Block"), ("FogBtn", "Fog") })
        {
            Run("click " + button);
            Assert.Equal(label, TextOf("mainmode_text"));
            Assert.Equal(button, ParentOf("Check(Clone)"));
        }
        Restart();
        Assert.Equal("Fog", TextOf("mainmode_text"));
        Run("click ModeBtn");
        Assert.Equal("FogBtn", ParentOf("Check(Clone)"));
    }

    [Fact]
    public void SoundButtonsToggleBothIconsAndTheMusicAndAreSaved()
    {
        // The option SoundBtn and the in-game InGameSoundBtn share one mute setting: muting in the
        // menu stops the music and shows the off icon in game after Restart, and the in-game
        // button unmutes and is saved too.
        Run("click SkipBtn", "click OptionBtn", "click SoundBtn");
        Assert.Contains("sprite Image/Sound/off", Run("show SoundImage"));
        Assert.Contains("music stopped", Run("show Manager"));
        Restart();
        Assert.Contains("music stopped", Run("show Manager"));
        Run("click StartBtn");
        Assert.Contains("sprite Image/Sound/off", Run("show InGameSoundImage"));
        Run("click InGameSoundBtn");
        Assert.Contains("sprite Image/Sound/on", Run("show InGameSoundImage"));
        Assert.Contains("music playing", Run("show Manager"));
        Restart();
        Assert.Contains("music playing", Run("show Manager"));
    }

    [Fact]
    public void ControlPanelTutorialLanguageAndStorePage()
    {
        Run("click SkipBtn");
        // Skipping the tutorial opens the control panel (JoyStickPanel).
        Assert.True(!Shown("Tutorial") && Shown("JoyStickPanel"));
        // TouchBtn marks itself and the panel closes; JoyStickBtn in the options reopens it with
        // the mark, and SlideBtn does the same for slide control.
        Run("click TouchBtn", "click OptionBtn", "click JoyStickBtn");
        Assert.Equal("TouchBtn", ParentOf("Check(Clone)"));
        Run("click SlideBtn");
        Assert.False(Shown("JoyStickPanel"));
        Run("click JoyStickBtn");
        Assert.Equal("SlideBtn", ParentOf("Check(Clone)"));

        // GuideBtn opens the tutorial and closes the option list; Escape closes the tutorial
        // without reopening the control panel, and Restart keeps both the finished tutorial and
        // Slide control.
        Run("click SlideBtn", "click GuideBtn");
        Assert.True(Shown("Tutorial") && !Shown("OptionList"));
        Run("key Escape");
        Assert.False(Shown("Tutorial") || Shown("JoyStickPanel"));
        Restart();
        Assert.False(Shown("Tutorial"));
        Assert.Equal(ButtonModeIndex.Slide, Data.ButtonMode);

        Run("click OptionBtn", "click LanguageBtn");
        Assert.True(Shown("SimplePopup"));
        // HomeBtn reports the store page it opens.
        Assert.Contains("[open url] market://details?id=com.Talvefen.Run", Run("tap", "click HomeBtn"));
        Run("click OptionExitBtn");
        Assert.True(!Shown("OptionList") && Shown("Logo"));
    }

    [Fact]
    public void PrizeBoxTakes150ShakesThenShowsAPrizeThatTapsClose()
    {
        // The box costs 150 coins (500 to 350) and starts shaking.
        Run("click SkipBtn", "click GachaBtn", "click GachaBoxBtn");
        Assert.Equal("350", TextOf("maincoin_text"));
        Assert.True(Shaking);
        // While it shakes, exit, the box, Escape and the other lists are ignored: there is no
        // second charge and the panel stays.
        Run("click GachaExitBtn", "click GachaBoxBtn", "key Escape", "click CharacterBtn");
        Assert.True(Shown("GachaPanel") && !Shown("CharacterList"));
        Assert.Equal(350, (int)Data.Coin);

        UnityEngine.Random.InitState(1); // not a ticket: character 5
        // After the shake the prize replaces the panel and logo; winning Character5 sets
        // characterLock[3], and a tap closes the prize and brings back the logo.
        Run("wait 1");
        Assert.True(Shown("Character5(Clone)") && !Shown("GachaPanel") && !Shown("Logo"));
        Assert.True(Data.characterLock[3]);
        Run("tap");
        Assert.True(!Shown("Gacha") && Shown("Logo"));
        // Once the prize is closed, the exit button works again.
        Run("click GachaBtn", "click GachaExitBtn");
        Assert.False(Shown("GachaPanel"));
    }

    [Fact]
    public void PrizeIsATicketOrCoinsForAnOwnedOneAndNeeds150Coins()
    {
        Run("click SkipBtn", "click GachaBtn");
        UnityEngine.Random.InitState(37); // a ticket
        Run("click GachaBoxBtn", "wait 1");
        Assert.True(Shown("Ticket(Clone)"));
        // A ticket prize adds one ticket (3 to 4) and no coins.
        Assert.Equal("4", TextOf("mainticket_text"));
        Assert.Equal("350", TextOf("maincoin_text"));

        // With every character owned, a character prize becomes 100 coins: 350 - 150 + 100 = 300,
        // shown in a popup that the first tap closes; the second tap closes the prize.
        for (int i = 0; i < 32; i++) Data.characterLock[i] = true;
        UnityEngine.Random.InitState(0); // character 28, owned
        Run("tap", "click GachaBtn", "click GachaBoxBtn", "wait 1");
        Assert.True(Shown("Character28(Clone)"));
        Assert.Equal("케릭터가 이미 있어요\n100코인 드릴게요", TextOf("SimpleText"));
        Assert.Equal("300", TextOf("maincoin_text"));
        Run("tap");
        Assert.True(!Shown("SimplePopup") && Shown("Character28(Clone)"));
        Run("tap");
        Assert.False(Shown("Gacha"));

        // Exactly 150 coins are enough and leave 0; 149 is refused with a message, no charge and
        // no shake.
        Data.Coin = 150;
        Run("click GachaBtn", "click GachaBoxBtn");
        Assert.Equal("0", TextOf("maincoin_text"));
        Run("wait 1", "tap", "tap", "click GachaBtn");
        Data.Coin = 149;
        Run("click GachaBoxBtn");
        Assert.Equal("코인이 부족합니다", TextOf("SimpleText"));
        Assert.Equal(149, (int)Data.Coin);
        Assert.False(Shaking);
    }

    [Fact]
    public void BackKeyClosesTheTopmostPanelInOrder()
    {
        // The first Escape closes the launch tutorial and opens JoyStickPanel; the option list,
        // prize panel, character list and a question popup are then stacked, GachaBtn closing the
        // option list as the last test shows.
        Run("key Escape", "click OptionBtn", "click GachaBtn", "click CharacterBtn", "click Question1_Btn");
        string[] order = { "SimplePopup", "GachaPanel", "CharacterList", "JoyStickPanel" };
        foreach (string panel in order)
        {
            Assert.True(Shown(panel), panel);
            Run("key Escape");
            Assert.False(Shown(panel), panel);
            // After each Escape every panel later in the order is still shown, so only the topmost
            // closes.
            Assert.True(order.SkipWhile(p => p != panel).Skip(1).All(Shown), panel);
        }
        Assert.True(Shown("Logo"));
        Run("click ModeBtn", "key Escape");
        Assert.True(!Shown("ModeList") && Shown("Logo"));
        Run("click OptionBtn", "key Escape");
        Assert.False(Shown("OptionList"));
        // With nothing open, Escape asks to quit and a second Escape dismisses the prompt; the
        // tutorial closed by the first Escape stays done after Restart.
        Run("key Escape");
        Assert.Equal("종료하시겠습니까?", TextOf("SelectText"));
        Run("key Escape");
        Assert.False(Shown("SelectPopup"));
        Restart();
        Assert.False(Shown("Tutorial"));
    }

    [Fact]
    public void EveryListButtonClosesTheOtherLists()
    {
        // Each list's button and the panel it opens.
        var lists = new[] { ("CharacterBtn", "CharacterList"), ("TileBtn", "TileList"), ("PetBtn", "PetList"), ("ModeBtn", "ModeList"), ("OptionBtn", "OptionList"), ("GachaBtn", "GachaPanel") };
        Run("click SkipBtn");
        foreach (var (button, list) in lists)
            foreach (var (other, _) in lists.Take(5).Where(l => l.Item1 != button))
            {
                Run("click " + other, "click " + button);
                Assert.True(Shown(list) && lists.Take(5).All(l => l.Item2 == list || !Shown(l.Item2)), other + " then " + button);
            }
    }
}
