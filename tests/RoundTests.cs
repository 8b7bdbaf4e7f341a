/*
 * Plays rounds on the live scene: Begin skips the tutorial, picks TouchBtn, applies any setup
 * clicks and starts, and the helpers read columns, their slots and which slot is solid on the
 * landing line. Tests move slots with buttons or swipes, jump with Jump and run the clock with
 * wait. They then check score, time, combo, coins, the end screen, saved bests, ads and the three
 * modes. Random seeds fix each course so positions and prizes repeat.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A round of play, driven through the host's own scene.</summary>
public class RoundTests : GameTest
{
    // The three target colours as `show` prints them.
    static readonly string[] Hex = { "#9CFFA5", "#ECDF92", "#F68484" };

    /// <summary>
    /// TouchBtn is clicked in the control panel that skipping leaves open; the final wait 0.5 lets
    /// the character drop onto the start block.
    /// </summary>
    void Begin(params string[] setup)
    {
        Run("click SkipBtn", "click TouchBtn");
        Run(setup);
        Run("click StartBtn", "wait 0.5");
    }

    /// <summary>
    /// Columns are named Block_1, Block_2 and so on, outward from the start block.
    /// </summary>
    static Transform Column(int n) => GameObject.Find("Block_" + n).transform;

    /// <summary>
    /// Slot names from top to bottom; three-slot columns lack top2 and bottom2, whose null lookups
    /// are dropped, so the result holds three or five slots.
    /// </summary>
    static Transform[] Slots(int n) => new[] { "top2", "top", "middle", "bottom", "bottom2" }
        .Select(s => Column(n).FindChild(s)).Where(s => s != null).ToArray();

    /// <summary>The column's only solid slot, which must sit on the landing line (y 1).</summary>
    static string OnLine(int n)
    {
        // A solid slot has a non-trigger BoxCollider2D; Assert.Single fails if none or more than
        // one is solid.
        Transform slot = Assert.Single(Slots(n), s => !s.GetComponent<BoxCollider2D>().isTrigger);
        // Compared to three decimal places.
        Assert.Equal(1f, slot.position.y, 3);
        return slot.gameObject.name;
    }

    /// <summary>
    /// `show` indents children, so lines starting with the name and a space count root objects
    /// only, e.g. a duplicated character.
    /// </summary>
    int Count(string rootName) => Run("show").Split('\n').Count(l => l.StartsWith(rootName + " "));

    [Fact]
    public void StartBuildsTheCourseShowsTheInGameUiAndDropsTheCharacter()
    {
        Run("click SkipBtn", "click TouchBtn");
        Assert.True(Shown("Block(Clone)"));

        Run("click StartBtn", "wait 0.5");

        string screen = Run("show");
        // The start block takes the target colour Hex[startNum].
        Assert.Contains("StartBlock at (-8, 1) sprite Block/Cloud/1 " + Hex[Game.startNum] + " solid", screen);
        for (int n = 1; n <= 14; n++)
        {
            // Column n stands at x = -8 + 2n: column 1 at -6, column 14 at 20, two past the start
            // block at -8.
            Assert.Equal(-8 + 2 * n, Column(n).position.x);
            // Each three-slot column holds one slot of each type 0, 1 and 2.
            Assert.Equal(new[] { 0, 1, 2 }, Slots(n).Select(s => s.GetComponent<Block>().Type).OrderBy(t => t));
        }
        Assert.False(Shown("Block_15"));
        // The character stands at y 2 over the start block, and the menu's Block(Clone) is gone.
        Assert.Contains("\nCharacter1(Clone) at (-8, 2)", screen);
        Assert.Equal(1, Count("Character1(Clone)"));
        Assert.DoesNotContain("Block(Clone)", screen);
        Assert.True(Shown("InGameMenu") && Shown("Up_Btn") && Shown("Move_Btn"));
        Assert.False(Shown("MainMenu") || Shown("SubMenu") || Shown("Logo"));
        Assert.Equal("0", TextOf("Point_Text"));
    }

    [Fact]
    public void UpAndDownButtonsBringOneSlotToTheLineAndStopAtTheEnds()
    {
        Begin();
        // middle starts on the line; Up brings the lower slot up, Down the upper one, and both
        // stop at the last slot.
        Assert.Equal("middle", OnLine(1));

        Run("click Up_Btn");
        Assert.Equal("bottom", OnLine(1));
        Run("click Up_Btn");
        Assert.Equal("bottom", OnLine(1));
        // From bottom, three Downs reach middle, then top, then stay at top; column 2 is
        // untouched.
        Run("click Down_Btn", "click Down_Btn", "click Down_Btn");
        Assert.Equal("top", OnLine(1));
        Assert.Equal("middle", OnLine(2));

        // Swipes do nothing under touch control.
        Run("swipe up");
        Assert.Equal("top", OnLine(1));
    }

    [Fact]
    public void SlideModeIsSavedHidesTheButtonsAndSwipesMoveTheColumn()
    {
        // Slide control is saved through Restart; in the round Up/Down are hidden and a click on a
        // hidden button only reports it.
        Run("click SkipBtn", "click OptionBtn", "click JoyStickBtn", "click SlideBtn");
        Restart();
        Run("click StartBtn");

        Assert.False(Shown("Up_Btn") || Shown("Down_Btn"));
        Assert.Contains("Up_Btn is hidden", Run("click Up_Btn"));
        // swipe up acts like Up_Btn and swipe down like Down_Btn.
        Run("swipe up");
        Assert.Equal("bottom", OnLine(1));
        Run("swipe down", "swipe down", "swipe down");
        Assert.Equal("top", OnLine(1));
    }

    [Fact]
    public void JumpOntoTheTargetColourLandsScoresAddsTimeAndACombo()
    {
        Begin();
        // Landing adds more than 0.4 s to the clock.
        float time = Game.GameTime;

        Jump();

        // Jump moves the character to the next column's x (-8 to -6) at the same height.
        Assert.Contains("Character1(Clone) at (-6, 2)", Run("show Character1(Clone)"));
        Assert.Equal("1", TextOf("Point_Text"));
        Assert.True(Game.GameTime > time + 0.4f);
        // Each landing generates one more column: Block_15 after one jump, Block_17 after three.
        Assert.True(Shown("Block_15"));
        Jump();
        // The combo shows from the third landing and hides again within 1.1 s.
        Assert.False(Shown("Combo_Object"));
        Jump();
        Assert.Equal("3", TextOf("Combo_Text"));
        Assert.True(Shown("Block_17"));
        Run("wait 1.1");
        Assert.False(Shown("Combo_Object"));
        // Points add into TotalScore, which is saved by the time of Restart.
        Restart();
        Assert.Equal(3f, (float)Data.TotalScore);
    }

    [Fact]
    public void CoinsLieOnlyOnTargetSlotsAndLandingOnOneTakesIt()
    {
        // Seed 3 fixes where coins lie.
        UnityEngine.Random.InitState(3);
        Begin();
        // (column, slot) pairs holding a coinPos child, in column order since Range runs 1 to 14.
        var coins = Enumerable.Range(1, 14).SelectMany(n => Slots(n).Where(s => s.FindChild("coinPos") != null).Select(s => (n, s))).ToList();
        Assert.NotEmpty(coins);
        Assert.All(coins, c => Assert.Equal(Game.startNum, c.s.GetComponent<Block>().Type));

        // Jumping n times lands on column n, so this lands on the first coin's column.
        int column = coins[0].n;
        for (int n = 1; n <= column; n++) Jump();

        Assert.Null(coins[0].s.FindChild("coinPos"));
        Assert.Equal("1", TextOf("inCoin_Text"));
        // Ending the round carries the round's coin to the end screen and into saved coins: 500 +
        // 1 = 501.
        Jump(rightColour: false);
        Assert.Equal("x 1", TextOf("coin_num"));
        Restart();
        Assert.Equal(501, (int)Data.Coin);
    }

    [Fact]
    public void JumpOntoAnotherColourEndsTheRound()
    {
        Begin();
        // A wrong-colour landing ends the round at once: end panel, no character, no new column.
        Jump(rightColour: false);

        Assert.True(Shown("EndPanel"));
        Assert.False(Shown("Character1(Clone)"));
        Assert.False(Shown("Block_15"));
        string score = TextOf("Point_Text");
        // After the end, Move and Up change neither the score nor column 2's slots.
        Run("click Move_Btn", "click Up_Btn");
        Assert.Equal(score, TextOf("Point_Text"));
        Assert.Equal("middle", OnLine(2));
    }

    [Fact]
    public void TimeRunningOutEndsTheRound()
    {
        // The round's starting time runs out between 3 and 4 seconds after Begin returns.
        Begin();
        Run("wait 3");
        Assert.False(Shown("EndPanel"));

        Run("wait 1");

        Assert.True(Shown("EndPanel"));
        Assert.False(Shown("Character1(Clone)"));
        Assert.Equal("0", TextOf("score_num"));
    }

    [Fact]
    public void TheGaugeDrainsFasterAsTheScoreGrowsAndHoldsAtMostEightSeconds()
    {
        // Drain uses the given count as blockCount, refills the clock to 6, waits 1 s and returns
        // the seconds drained, checking that the front gauge fills GameTime / 8.
        float Drain(float column)
        {
            Game.blockCount = column;
            Game.GameTime = 6;
            Run("wait 1");
            Assert.Equal(Game.GameTime / 8, GameObject.Find("FrontGauge_Image").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
            return 6 - Game.GameTime;
        }
        Begin();
        // Three-block rates: count 1 drains 1 + 1/60 s and 60 drains 2 s, both fitting 1 + count /
        // 60, while 400 stays at 3 s.
        Assert.Equal(1f + 1 / 60f, Drain(1), 2);
        Assert.Equal(2f, Drain(60), 2);
        Assert.Equal(3f, Drain(400), 2);
        // A clock above 8 is cut back to 8 on the next frame.
        Game.GameTime = 8.5f;
        Run("frames 1");
        Assert.Equal(8f, Game.GameTime);

        // Five-block mode has its own rates: 3 s at 200, 3.8 at 400, 4.2 at 600.
        Run("click Menu_Btn", "click InGameGoMenuBtn", "click ModeBtn", "click 5BlockBtn", "click ModeExitBtn", "click StartBtn");
        Assert.Equal(3f, Drain(200), 2);
        Assert.Equal(3.8f, Drain(400), 2);
        Assert.Equal(4.2f, Drain(600), 2);
    }

    [Fact]
    public void EndScreenShowsTheRoundAndSavesTheBestsShownInTheMenu()
    {
        Begin();
        Jump(); Jump(); Jump();
        // Eight seconds outlast the time gained from three landings, so the round ends by time.
        Run("wait 8");

        Assert.Equal("3", TextOf("score_num"));
        // The end screen repeats the round's coin count with an x prefix.
        Assert.Equal("x " + TextOf("inCoin_Text"), TextOf("coin_num"));
        Assert.Equal("3", TextOf("combo_num"));
        Assert.Equal("3", TextOf("bestscore_num"));
        // Back at the menu the course is gone, the character is back at (0, -1) and the label
        // shows its best.
        Run("click GoMenu_Btn", "wait 0.5");
        Assert.True(Shown("MainMenu") && !Shown("EndPanel") && !Shown("InGameMenu") && !Shown("Block_1"));
        Assert.Contains("\nCharacter1(Clone) at (0, -1)", Run("show"));
        Assert.True(Shown("Block(Clone)"));
        Assert.Equal("3", TextOf("CharBestScore"));
        Restart();
        // Index 0 holds the three-block best in ModeBestScore and Character1's best in
        // CharacterBestScore.
        Assert.Equal(3f, Data.ModeBestScore[0]);
        Assert.Equal(3f, Data.CharacterBestScore[0]);
        Assert.Equal("3", TextOf("CharBestScore"));
    }

    [Fact]
    public void ALowerScoreKeepsTheBestAndEachModeHasItsOwn()
    {
        Begin();
        Jump(); Jump();
        Run("wait 8");
        // Two landings give no combo, since it counts from the third.
        Assert.Equal("0", TextOf("combo_num"));

        // A second round scoring 0 keeps the best of 2; Escape on the end screen returns to the
        // menu.
        Run("click Restart_Btn", "wait 8");
        Assert.Equal("0", TextOf("score_num"));
        Assert.Equal("2", TextOf("bestscore_num"));
        Run("key Escape");
        Assert.True(Shown("MainMenu") && Shown("Block(Clone)") && !Shown("EndPanel"));

        // Five-block mode keeps its own best (0), while the menu label is the character's best
        // across modes and stays 2.
        Run("click ModeBtn", "click 5BlockBtn", "click ModeExitBtn", "click StartBtn", "wait 8");
        Assert.Equal("0", TextOf("bestscore_num"));
        Run("click GoMenu_Btn");
        Assert.Equal("2", TextOf("CharBestScore"));
    }

    [Fact]
    public void RestartBuildsANewCourseAndTheFifthRoundEndsWithAnAd()
    {
        // Seed 5 fixes the first course so a later one can be compared.
        UnityEngine.Random.InitState(5);
        Begin();
        string course = Run("show StartBlock", "show Block_1", "show Block_2", "show Block_3");
        Jump();
        Run("wait 8");

        // Rounds 2 to 5 each restart fresh: score 0, one character at the start, no extra columns,
        // and no full-screen ad until the fifth round ends.
        for (int round = 2; round <= 5; round++)
        {
            Assert.DoesNotContain("[ad] full-screen", Printed);
            Run("click Restart_Btn", "wait 0.5");
            Assert.False(Shown("EndPanel"));
            Assert.Equal("0", TextOf("Point_Text"));
            Assert.Equal(1, Count("Character1(Clone)"));
            Assert.Contains("\nCharacter1(Clone) at (-8, 2)", Run("show"));
            Assert.False(Shown("Block_15"));
            Run("wait 8");
        }
        Assert.NotEqual(course, Run("show StartBlock", "show Block_1", "show Block_2", "show Block_3"));
        Assert.Contains("[ad] full-screen", Printed);
        Run("click Restart_Btn", "wait 8");
        // A sixth round adds no second ad: exactly one printed line mentions it.
        Assert.Single(Printed.Split('\n'), l => l.Contains("[ad] full-screen"));
    }

    [Fact]
    public void PauseMenuStopsTimeAndCanLeaveTheRound()
    {
        // Paused means the menu panel is shown and the clock did not move during a 1 s wait.
        bool Paused()
        {
            float time = Game.GameTime;
            Run("wait 1");
            return Shown("Menu_Panel") && time == Game.GameTime;
        }
        Begin();

        Run("click Menu_Btn");
        Assert.True(Paused());
        Run("click Return_Btn");
        Assert.False(Paused() || Shown("Menu_Panel"));
        // Escape toggles the pause menu like Menu_Btn and Return_Btn; an app pause and resume also
        // leaves the round paused.
        Run("key Escape");
        Assert.True(Paused());
        Run("key Escape");
        Assert.False(Paused() || Shown("Menu_Panel"));
        Run("pause", "resume");
        Assert.True(Paused());

        // Leaving from the pause menu clears the course and puts one character back at the menu
        // spot.
        Run("click InGameGoMenuBtn", "wait 0.5");
        Assert.True(Shown("MainMenu") && !Shown("InGameMenu") && !Shown("Block_1") && !Shown("StartBlock"));
        Assert.Equal(1, Count("Character1(Clone)"));
        Assert.Contains("\nCharacter1(Clone) at (0, -1)", Run("show"));
    }

    [Fact]
    public void FiveBlockModeBuildsFiveSlotColumnsWithFivePositions()
    {
        Begin("click ModeBtn", "click 5BlockBtn", "click ModeExitBtn");
        // Five-block columns hold types 0 to 4.
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Slots(1).Select(s => s.GetComponent<Block>().Type).OrderBy(t => t));

        // From middle, two Ups reach bottom2 and a third stays; five Downs pass bottom, middle,
        // top and top2 and stop there.
        Run("click Up_Btn", "click Up_Btn");
        Assert.Equal("bottom2", OnLine(1));
        Run("click Up_Btn");
        Assert.Equal("bottom2", OnLine(1));
        Run("click Down_Btn", "click Down_Btn", "click Down_Btn", "click Down_Btn", "click Down_Btn");
        Assert.Equal("top2", OnLine(1));

        // Two Ups from top2 bring middle back to the line before the jump; the new column also has
        // five slots.
        Run("click Up_Btn", "click Up_Btn");
        Jump();
        Assert.Equal("1", TextOf("Point_Text"));
        Assert.Equal(5, Slots(15).Length);
    }

    [Fact]
    public void FogStaysAheadOfTheCharacter()
    {
        Begin("click ModeBtn", "click FogBtn", "click ModeExitBtn");
        // The fog stands 8.5 ahead of the character's x: 0.5 at -8, then 2.5 at -6 after one
        // landing.
        Assert.Contains("Fog(Clone) at (0.5, 0)", Run("show Fog(Clone)"));

        Jump();
        Assert.Contains("Fog(Clone) at (2.5, 0)", Run("show Fog(Clone)"));

        // A restart leaves one fog back at 0.5; the menu removes it.
        Run("wait 8", "click Restart_Btn", "wait 0.5");
        Assert.Equal(1, Count("Fog(Clone)"));
        Assert.Contains("Fog(Clone) at (0.5, 0)", Run("show Fog(Clone)"));
        Run("wait 8", "click GoMenu_Btn");
        Assert.False(Shown("Fog(Clone)"));
    }

    [Fact]
    public void InvisualFadesTheColumnTwoAheadAndHidesTheNearOnes()
    {
        // Every slot in a column shares one alpha; Assert.Single fails otherwise.
        float Alpha(int n) => Assert.Single(Slots(n).Select(s => s.GetComponent<SpriteRenderer>().color.a).Distinct());
        Begin("click ModeBtn", "click InvisualBtn", "click ModeExitBtn");
        // At the start columns 1 to 4 read 1, 0.5, 0.5, 1; after landing on column 1, columns 2
        // and 3 drop to 0 and columns 4 and 5 read 0.5 and 1.
        Assert.Equal(new[] { 1f, 0.5f, 0.5f, 1f }, new[] { 1, 2, 3, 4 }.Select(Alpha));

        Jump();

        Assert.Equal(new[] { 0f, 0f, 0.5f, 1f }, new[] { 2, 3, 4, 5 }.Select(Alpha));
        Assert.Equal("1", TextOf("Point_Text"));
    }

    [Fact]
    public void GenBlockAddsAThreeSlotColumnWithTheSavedTileSet()
    {
        // Tile set 3 is saved before Restart; seed 2 fixes the new column.
        Run("click SkipBtn", "click TileBtn", "click Tile3_Btn");
        Restart();
        UnityEngine.Random.InitState(2);
        Run("click StartBtn");

        // Called directly, GenBlock adds column 15 at x 22 (-8 + 2 * 15) with sprites named
        // TileSet_3_ plus each slot's type.
        Game.GenBlock();

        Assert.Equal(22f, Column(15).position.x);
        Assert.Equal(3, Slots(15).Length);
        Assert.All(Slots(15), s => Assert.Equal("TileSet_3_" + s.GetComponent<Block>().Type, s.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Equal(new[] { 0, 1, 2 }, Slots(15).Select(s => s.GetComponent<Block>().Type).OrderBy(t => t));
        // A landing still adds the next column, Block_16.
        Jump();
        Assert.True(Shown("Block_16"));
    }
}
