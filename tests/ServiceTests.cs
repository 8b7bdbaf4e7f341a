/*
 * Tests the menu's links to outside services and the saved data: sign-in with the leaderboard and
 * achievements, and cloud save and load across two accounts. It also covers coin purchases, the
 * rewarded bonus ad and its countdown, quitting, and the saved-value store. GAME_NETWORK,
 * GAME_ACCOUNT and Purchaser.Instance.SetPaidForTest switch the services' outcomes, bracketed tags
 * in the output show which service ran, and Restart or Host.Boot reloads saved data. prefs.json in
 * DataDir is read to see what is written and how.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

public class ServiceSignInTests : GameTest
{
    [Fact]
    public void LoginStoresTheAccountThenRankAndMedalShowBoardAndAchievements()
    {
        // Sign-in prints the account, leaves no loading screen and stores its ID and name as plain
        // JSON in prefs.json.
        Assert.Contains("[sign-in] signed in as Player One (player1)", Run("click LoginBtn"));
        Assert.False(Shown("Loading"));
        string prefs = File.ReadAllText(Path.Combine(DataDir, "prefs.json"));
        Assert.Contains("\"UserID\": \"player1\"", prefs);
        Assert.Contains("\"UserName\": \"Player One\"", prefs);
        // With no round played, the board reports no scores.
        Assert.Contains("[leaderboard] no scores", Run("click RankBtn"));
        Assert.Contains("[achievements] shown for Player One", Run("click MedalBtn"));
    }

    [Fact]
    public void RankAndMedalSignInWhenSignedOutAndTheBoardHoldsEachModesBest()
    {
        // Signed out, Rank signs in instead of opening the board.
        string rank = Run("click RankBtn");
        Assert.Contains("[sign-in]", rank);
        Assert.DoesNotContain("[leaderboard]", rank);
        Run("click SkipBtn", "click TouchBtn", "click StartBtn");
        Jump();
        // One landing and then a wrong colour end the round with its best.
        Jump(false);
        string best = TextOf("bestscore_num");
        Run("click GoMenu_Btn");
        // The board lists the four modes' bests, with only the first (three-block) holding this
        // round's best.
        Assert.Contains("[leaderboard] YOUR_LEADERBOARD_ID_1 " + best + ", YOUR_LEADERBOARD_ID_2 0, YOUR_LEADERBOARD_ID_3 0, YOUR_LEADERBOARD_ID_4 0", Run("click RankBtn"));

        // After Restart, Medal also signs in rather than showing achievements.
        Restart();
        string medal = Run("click MedalBtn");
        Assert.Contains("[sign-in]", medal);
        Assert.DoesNotContain("[achievements]", medal);
    }
}

public class ServiceCloudTests : GameTest
{
    /// <summary>
    /// The main menu's coin label.
    /// </summary>
    private string Coins => TextOf("maincoin_text");

    [Fact]
    public void SaveThenLoadBringsBackTheSavedCoins()
    {
        // The first save while signed out only signs in, with no popup; the second one saves.
        Assert.Contains("[sign-in]", Run("click SkipBtn", "click TouchBtn", "click SaveBtn", "click Select_Yes_Btn"));
        Assert.False(Shown("SimplePopup"));
        Run("click SaveBtn", "click Select_Yes_Btn");
        Assert.Equal("저장 완료", TextOf("SimpleText"));
        Run("tap");
        Assert.False(Shown("SimplePopup"));
        // A prize box spends coins, so the load below must bring back 500.
        Run("click GachaBtn", "click GachaBoxBtn", "wait 2", "tap", "tap");
        Assert.NotEqual("500", Coins);

        Run("click LoadBtn", "click Select_Yes_Btn");
        Assert.Equal("불러오기 성공", TextOf("SimpleText"));
        Run("tap");
        Assert.False(Shown("SimplePopup"));
        Assert.Equal("500", Coins);
    }

    [Fact]
    public void LoadSignsInFirstAndWithNoSaveSaysSo()
    {
        // Like Save, the first Load only signs in; the second finds no save, and a tap clears the
        // message.
        Assert.Contains("[sign-in]", Run("click LoadBtn", "click Select_Yes_Btn"));
        Assert.False(Shown("SimplePopup"));
        Run("click LoadBtn", "click Select_Yes_Btn");
        Assert.Equal("저장된 데이터가\n없습니다", TextOf("SimpleText"));
        Run("tap", "frames 2");
        Assert.False(Shown("SimplePopup"));
    }

    [Fact]
    public void AnotherAccountIsAskedNoSignsItOutYesLoadsItsData()
    {
        // The default account spends coins on a box and saves.
        Run("click LoginBtn", "click GachaBtn", "click GachaBoxBtn", "wait 2", "tap", "tap");
        string saved = Coins;
        Run("click SaveBtn", "click Select_Yes_Btn", "tap");
        // GAME_ACCOUNT switches to a different account for the next start.
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", "p2:Two");
        Restart();

        // Signing in with an account other than the stored one asks whether to load: No signs it
        // out, and Yes tries its cloud data and finds none.
        Run("click LoginBtn");
        Assert.Equal("새데이터를\n불러오시겠습니까??", TextOf("SelectText"));
        Assert.Contains("signed out", Run("click Select_No_Btn"));
        Assert.False(Shown("SelectPopup"));
        Run("click LoginBtn", "click Select_Yes_Btn");
        Assert.Equal("저장된 데이터가\n없습니다", TextOf("SimpleText"));
        Run("tap", "click GachaBtn", "click GachaBoxBtn", "wait 2", "tap", "tap");
        Assert.False(Shown("SelectPopup"));

        // Back on the default account the coins differ from the save; loading restores them and
        // the stored ID.
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", null);
        Restart();
        Assert.NotEqual(saved, Coins);
        Run("click LoginBtn", "click Select_Yes_Btn");
        Assert.Equal("불러오기 성공", TextOf("SimpleText"));
        Run("tap");
        Assert.Equal(saved, Coins);
        Assert.Equal("player1", SecurityPlayerPrefs.UserID);
    }
}

public class ServiceShopTests : GameTest
{
    [Fact]
    public void SignedInTheUnpaidStoreGivesNoCoins()
    {
        // Signed in but unpaid, the 600-coin offer ends with no popup and coins still at 500.
        Run("click LoginBtn", "click ShopBtn");
        Assert.Equal("600코인\n구매하시겠습니까?", TextOf("SelectText"));
        Assert.Contains("not paid", Run("click Select_Yes_Btn"));
        Assert.False(Shown("SelectPopup"));
        Assert.False(Shown("SimplePopup"));
        Assert.Equal("500", TextOf("maincoin_text"));
    }

    [Fact]
    public void ShopNeedsNetworkThenSignIn()
    {
        // The network is checked before sign-in, and neither failure adds coins.
        Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
        Run("click LoginBtn", "click ShopBtn", "click Select_Yes_Btn");
        Assert.Equal("네트워크 미연결", TextOf("SimpleText"));
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
        Restart();
        Run("click ShopBtn", "click Select_Yes_Btn");
        Assert.Equal("로그인이 필요합니다", TextOf("SimpleText"));
        Assert.Equal("500", TextOf("maincoin_text"));
    }

    [Fact]
    public void PaidPurchaseGives600CoinsAndOffersAnAutoSave()
    {
        // A paid purchase adds 600 (500 to 1100) and offers a save that reports success; the coins
        // persist through Restart.
        Purchaser.Instance.SetPaidForTest(true);
        Run("click LoginBtn", "click ShopBtn", "click Select_Yes_Btn");
        Assert.Equal("1100", TextOf("maincoin_text"));
        Assert.Equal("게임을\n저장하시겠습니까?\n(추천)", TextOf("SelectText"));
        Run("click Select_Yes_Btn");
        Assert.Equal("성공(자동 저장)", TextOf("SimpleText"));
        Run("tap", "click SaveBtn", "click Select_Yes_Btn");
        Assert.Equal("저장 완료", TextOf("SimpleText"));
        Restart();
        Assert.Equal("1100", TextOf("maincoin_text"));
    }
}

public class ServiceBonusAdTests : GameTest
{
    private void EndRound()
    {
        // A wrong-colour jump ends the round, showing the end screen with Bonus_Btn.
        Run("click SkipBtn", "click TouchBtn", "click StartBtn");
        Jump(false);
    }

    // Sets the saved close time the given seconds back, as if the app had been away that long.
    private static void Away(int seconds)
    {
        // Written with DateTime.ToString and read back with DateTime.Parse, both in the current
        // culture.
        Data.NowDate = DateTime.Now.AddSeconds(-seconds).ToString();
        Data.SaveNowDate();
    }

    [Fact]
    public void BonusAdGivesARewardAndStartsTheCountdown()
    {
        EndRound();
        // Bonus_Panel holds the countdown and stays hidden while the ad is available.
        Assert.False(Shown("Bonus_Panel"));
        // Watching the ad to its end gives a reward and starts a 5:00 (300 s) countdown that ticks
        // each second.
        Assert.Contains("[ad] rewarded ad played to its end", Run("click Bonus_Btn", "click Select_Yes_Btn"));
        Assert.Matches("^(코인 \\d+|티켓 1개) 획득$", TextOf("SimpleText"));
        Assert.Equal("5:00", TextOf("Bonus_Text"));
        Run("wait 1");
        Assert.Equal("4:59", TextOf("Bonus_Text"));
    }

    [Fact]
    public void RewardIsCoinsFrom70To169OrOneTicketOneTimeInTwenty()
    {
        // Calls EndAd directly under 200 seeds.
        int tickets = 0;
        for (int seed = 0; seed < 200; seed++)
        {
            int coins = Data.Coin, ticket = Data.Ticket;
            UnityEngine.Random.InitState(seed);
            Game.EndAd();
            // A ticket reward adds one ticket and no coins; otherwise 70 to 169 coins arrive and
            // no ticket, each with its own message.
            if (Data.Ticket == ticket + 1)
            {
                tickets++;
                Assert.Equal(coins, (int)Data.Coin);
                Assert.Equal("티켓 1개 획득", TextOf("SimpleText"));
            }
            else
            {
                Assert.Equal(ticket, (int)Data.Ticket);
                Assert.InRange(Data.Coin - coins, 70, 169);
                Assert.Equal("코인 " + (Data.Coin - coins) + " 획득", TextOf("SimpleText"));
            }
        }
        // One in twenty of 200 would be 10 tickets; 3 to 20 allows for the spread across seeds.
        Assert.InRange(tickets, 3, 20);
        Assert.Equal(Data.Ticket.ToString(), TextOf("mainticket_text"));
    }

    [Fact]
    public void CountdownShowsMinutesAndPaddedSecondsCountsTimeAwayAndEndsAtZero()
    {
        EndRound();
        // Pausing, moving the close time 175 s back and resuming subtracts the time away: 300 -
        // 175 = 125 s, shown as 2:05, or 2:04 if a second has ticked.
        Run("click Bonus_Btn", "click Select_Yes_Btn", "tap", "pause");
        Away(175);
        Run("resume");
        Assert.Matches("^2:0[45]$", TextOf("Bonus_Text"));

        Run("pause");
        // Away for all but 2 s, then 3 s more, runs the countdown out: the panel hides and flagAD
        // is set again.
        Away(Data.ADTime - 2);
        Run("resume", "wait 3");
        Assert.False(Shown("Bonus_Panel"));
        Assert.True(Data.flagAD);

        // Quitting and relaunching with Host.Boot 100 s later resumes at 300 - 100 = 200, or 199
        // after rounding.
        Run("click Bonus_Btn", "click Select_Yes_Btn", "tap", "quit");
        Away(100);
        Host.Boot();
        Assert.False(Data.flagAD);
        Assert.InRange(Data.ADTime, 199, 200);

        Run("pause");
        // A close time 1000 s in the future resets the countdown to 300; 400 s away, more than the
        // whole countdown, ends it.
        Away(-1000);
        Run("resume");
        Assert.Equal(300, Data.ADTime);
        Run("pause");
        Away(400);
        Run("resume");
        Assert.True(Data.flagAD);
    }
}

public class ServiceExitTests : GameTest
{
    [Fact]
    public void ExitYesSavesTheCloseTimeAndEndsTheProgram()
    {
        // RunProgram feeds newline-separated commands and echoes each with a > prefix; after Yes
        // the next command is not echoed, so the program ended there.
        string output = RunProgram("click ExitBtn\nshow SelectText\nclick Select_Yes_Btn\nshow MainMenu\n");
        Assert.Contains("SelectText \"종료하시겠습니까?\"", output);
        Assert.Contains("> click Select_Yes_Btn", output);
        Assert.DoesNotContain("> show MainMenu", output);
        // Relaunching shows the close time was saved on exit, within the last 60 s.
        Host.Boot();
        DateTime closed = DateTime.Parse(SecurityPlayerPrefs.GetString("NowDate", null));
        Assert.InRange((DateTime.Now - closed).TotalSeconds, 0, 60);
    }

    [Fact]
    public void EscapeClosesWhatIsOpenAndAsksToQuitOnlyWithNothingOpen()
    {
        // Escape first closes the launch tutorial, which opens JoyStickPanel; the next closes that
        // panel without asking, and only the third, with nothing open, asks to quit.
        Run("key Escape");
        Assert.True(Shown("JoyStickPanel"));
        Run("key Escape");
        Assert.False(Shown("JoyStickPanel"));
        Assert.False(Shown("SelectPopup"));
        Run("key Escape");
        Assert.Equal("종료하시겠습니까?", TextOf("SelectText"));
        Run("click Select_No_Btn");
        Assert.False(Shown("SelectPopup"));
        // Escape on an open quit prompt dismisses it and stays in the menu.
        Run("click ExitBtn", "key Escape");
        Assert.False(Shown("SelectPopup"));
        Assert.True(Shown("MainMenu"));
    }
}

public class ServiceSavedDataTests : GameTest
{
    [Fact]
    public void EverySavedValueSurvivesARestart()
    {
        // Sets one value in each saved field and saves each, so Restart can show that a new data
        // object holds them all.
        MyObject d = Data;
        d.Coin = 1234; d.Ticket = 7; d.Mode = GameMode.Fog; d.ButtonMode = ButtonModeIndex.Slide; d.isMute = true;
        d.CharacterNum = 35; d.hidden = true; d.petNum = 4; d.blockType = 2; d.Review = true; d.isfirst = false;
        d.characterLock[5] = d.petLock[3] = d.hiddenCharacterLock[1] = true;
        d.ModeBestScore[2] = 17; d.CharacterBestScore[34] = 9; d.TotalScore = 4321.5f;
        d.ADTime = 200; d.flagAD = false; d.NowVer = new[] { 1, 3 }; d.isPlatformLogin = 0;
        d.SaveCoin(); d.SaveTicket(); d.SaveMode(); d.SaveButton(); d.SaveMute(); d.SaveCharacterNum(); d.SaveHidden();
        d.SavePetNum(); d.SaveBlockType(); d.SaveReview(); d.SaveIsFirst(); d.SaveCharacterLock(5); d.SavePetLock(3);
        d.SaveHiddenCharacterLock(1); d.SaveBestScore(2); d.SaveCharacterBestScore(34); d.SaveTotalScore();
        d.SaveADTime(); d.SaveFlagAD(); d.SaveVersion(); d.SavePlatformLogin();

        Restart();

        // A different object proves the values were reloaded, not kept in memory.
        Assert.NotSame(d, Data);
        Assert.Equal("1234", TextOf("maincoin_text"));
        Assert.Equal("7", TextOf("mainticket_text"));
        Assert.Equal("Fog", TextOf("mainmode_text"));
        // The best label reads CharacterBestScore[CharacterNum - 1]: character 35 shows index 34,
        // which is 9.
        Assert.Equal("9", TextOf("CharBestScore"));
        Assert.True(Shown("Pet"));
        Assert.False(Shown("Tutorial"));
        d = Data;
        Assert.Equal((ButtonModeIndex.Slide, true, 35, true, 4, 2, true), (d.ButtonMode, d.isMute, d.CharacterNum, d.hidden, d.petNum, d.blockType, (bool)d.Review));
        Assert.True(d.characterLock[5] && d.petLock[3] && d.hiddenCharacterLock[1]);
        // Neighbouring indexes stay false, so each lock save writes only its own index.
        Assert.False(d.characterLock[4] || d.petLock[2] || d.hiddenCharacterLock[0]);
        Assert.Equal((17f, 9f, 4321.5f), (d.ModeBestScore[2], d.CharacterBestScore[34], (float)d.TotalScore));
        Assert.Equal(new[] { 1, 3 }, d.NowVer);
        Assert.False(d.flagAD);
        // ADTime saved as 200 may read 199 once loaded.
        Assert.InRange(d.ADTime, 199, 200);
    }

    [Fact]
    public void AFreshFolderGivesDefaultsAndThePrefsFileShowsOnlyTheAccountPlainly()
    {
        MyObject d = Data;
        // Defaults on a fresh data folder: 500 coins, 3 tickets, tile set 3, Character1, no pet,
        // three-block mode, button control, sound on, bonus ad ready and tutorial pending.
        Assert.Equal((500, 3, 3, 1, 0, GameMode.Blocks3, ButtonModeIndex.Button), ((int)d.Coin, (int)d.Ticket, d.blockType, d.CharacterNum, d.petNum, d.Mode, d.ButtonMode));
        Assert.Equal((false, true, false, true, 0f), (d.isMute, d.flagAD, d.hidden, d.isfirst, (float)d.TotalScore));
        Assert.InRange(d.ADTime, 299, 300); // the start counts the whole seconds since Init's date
        Assert.Equal(new[] { 0, 0 }, d.NowVer);

        // These saves plus the clicks below write many entries, so the file holds more than five.
        d.Coin = 98765; d.SaveCoin();
        d.TotalScore = 4321; d.SaveTotalScore();
        Run("click LoginBtn", "click SkipBtn", "click SlideBtn", "click SoundBtn");
        var prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(DataDir, "prefs.json")));
        Assert.Equal("player1", prefs["UserID"]);
        Assert.Equal("Player One", prefs["UserName"]);
        Assert.True(prefs.Count > 5);
        // Apart from UserID and UserName, keys are 64 uppercase hex digits and values are base64
        // of at least 32 bytes.
        foreach (var entry in prefs.Where(e => !e.Key.StartsWith("User")))
        {
            Assert.Matches("^[0-9A-F]{64}$", entry.Key);
            Assert.True(Convert.FromBase64String(entry.Value).Length >= 32);
        }
    }

    [Fact]
    public void VersionCheckIsTrueOnlyForAStrictlyNewerVersion()
    {
        // VersionCheck(a, b) is true only when a is strictly newer than b, comparing the first
        // number and then the second: 2.0 beats 1.9, 1.9 does not beat 2.0, and equal versions
        // give false.
        Assert.True(Data.VersionCheck(new[] { 1, 3 }, new[] { 1, 2 }));
        Assert.True(Data.VersionCheck(new[] { 2, 0 }, new[] { 1, 9 }));
        Assert.False(Data.VersionCheck(new[] { 1, 3 }, new[] { 1, 3 }));
        Assert.False(Data.VersionCheck(new[] { 1, 2 }, new[] { 1, 3 }));
        Assert.False(Data.VersionCheck(new[] { 1, 9 }, new[] { 2, 0 }));
    }

    [Fact]
    public void MultiPlayerInfoShowDebugPrintsItsFiveFields()
    {
        // Only output printed after this point is checked.
        int start = Printed.Length;
        new MultiPlayerInfo { PlayerName = "Kim", ParticipantId = "p-7", MultiPoint = 42, CharacterNum = 5, PetNum = 3 }.ShowDebug();
        string printed = Printed.Substring(start);
        foreach (string line in new[] { "Name : Kim", "ParticipantId : p-7", "MultiPoint : 42", "CharacterNum : 5", "PetNum : 3" })
            Assert.Contains(line, printed);
    }
}
