using System;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using PeakRandomCustomRunMod;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The random run, the close lock, completion, achievements and the shared flag
public class RandomRunTests : HostTest
{
    private static readonly int Today = DateTime.UtcNow.Year * 10000 + DateTime.UtcNow.Month * 100 + DateTime.UtcNow.Day;

    private static CustomOptionsWindow Window()
    {
        CustomOptionsWindow window = new GameObject("Window").AddComponent<CustomOptionsWindow>();
        Child<TMP_Text>("Label", Child<Button>("Back", window.transform).transform).text = "BACK";
        Child<CustomOptionMulti>("Petrify", window.transform).settingType = RunSettings.SETTINGTYPE.PetrifyDamage;
        window.miniRunOptions = new GameObject("MiniRun");
        window.gameObject.SendMessage("Start");
        return window;
    }

    private static Button RandomRunButton(CustomOptionsWindow window) => window.transform.Find("RandomRunButton").GetComponent<Button>();

    [Fact]
    public void RandomRunButton_CountsDown_ThenRollsAndSavesTodaysRun()
    {
        ItemDatabase.Instance = new ItemDatabase();
        ItemDatabase.Instance.itemLookup[1] = new GameObject("Rope").AddComponent<Item>();
        CustomOptionsWindow window = Window();
        Button button = RandomRunButton(window);
        TMP_Text label = button.GetComponentsInChildren<TMP_Text>(true)[0];
        Assert.Equal("RANDOM RUN", label.text);

        button.onClick.Invoke();
        Assert.True(CustomOptionsWindowPatch.IsCountingDown);
        Assert.Equal("3", label.text);
        EngineLoop.Step(1f);
        button.onClick.Invoke();
        Assert.Equal("2", label.text);
        EngineLoop.Step(1f);
        Assert.False(RandomCustomRunPlugin.IsChallengeRunActive);
        EngineLoop.Step(1f);

        Assert.False(CustomOptionsWindowPatch.IsCountingDown);
        Assert.Equal("RANDOM RUN", label.text);
        Assert.True(RandomCustomRunPlugin.IsChallengeRunActive);
        Assert.Equal(1, PlayerPrefs.GetInt("PeakMod_Challenge_Saved", 0));
        Assert.Equal(Today, PlayerPrefs.GetInt("PeakMod_ChallengeDay", 0));
        foreach (string s in new[] { "MiniRun", "MiniRunBiome", "GameMode", "GrappleMode", "ChaosItems", "HelpingHand", "TimeScale" })
            Assert.Equal(0, PlayerPrefs.GetInt("RunSettings_" + s, -1));
        Assert.InRange(PlayerPrefs.GetInt("RunSettings_Item_Rope", -1), 0, 1);
        int petrify = PlayerPrefs.GetInt("RunSettings_PetrifyDamage", -1);
        Assert.InRange(petrify, 0, 3);
        Assert.Equal(petrify, window.GetComponentsInChildren<CustomOptionMulti>(true)[0].value);
        Assert.False(window.miniRunOptions.activeSelf);
    }

    [Fact]
    public void Start_BringsBackOnlyTheRunSavedToday_AndReusesTheButton()
    {
        PlayerPrefs.SetInt("PeakMod_Challenge_Saved", 1);
        PlayerPrefs.SetInt("PeakMod_ChallengeDay", Today - 1);
        CustomOptionsWindow window = Window();
        Assert.False(RandomCustomRunPlugin.IsChallengeRunActive);

        PlayerPrefs.SetInt("PeakMod_ChallengeDay", Today);
        window.gameObject.SendMessage("Start");
        Assert.True(RandomCustomRunPlugin.IsChallengeRunActive);
        Assert.Equal(2, window.GetComponentsInChildren<Button>(true).Length);
    }

    [Fact]
    public void PauseAndCancel_CannotCloseTheWindow_DuringTheCountdown()
    {
        Character.localCharacter = new GameObject("Player").AddComponent<Character>();
        UIInputHandler input = new GameObject("Input").AddComponent<UIInputHandler>();
        CustomOptionsWindow window = Window();
        RandomRunButton(window).onClick.Invoke();

        Character.localCharacter.input.pauseWasPressed = true;
        input.cancelWasPressed = true;
        window.TestCloseViaInput();
        Assert.True(window.isOpen);
        Assert.False(Character.localCharacter.input.pauseWasPressed);
        Assert.False(input.cancelWasPressed);

        for (int i = 0; i < 3; i++) EngineLoop.Step(1f);
        input.cancelWasPressed = true;
        window.TestCloseViaInput();
        Assert.False(window.isOpen);
    }

    [Fact]
    public void Completion_CountsTodaysRandomRun_AndEndsIt_ButNothingElse()
    {
        AchievementManager achievements = new GameObject("Achievements").AddComponent<AchievementManager>();
        PlayerPrefs.SetInt("PeakMod_Challenge_Saved", 1);
        achievements.TryCompleteAscent(1);
        Assert.Equal(0, PlayerPrefs.GetInt("PeakMod_CompletedToday_" + Today, 0));
        Assert.Equal(1, PlayerPrefs.GetInt("PeakMod_Challenge_Saved", 0));

        int count = CustomOptionsWindowPatch.CompletedRandomRunsCount;
        RandomCustomRunPlugin.IsChallengeRunActive = true;
        achievements.TryCompleteAscent(1);
        Assert.Equal(1, PlayerPrefs.GetInt("PeakMod_CompletedToday_" + Today, 0));
        Assert.Equal(count + 1, CustomOptionsWindowPatch.CompletedRandomRunsCount);
        Assert.Equal(0, PlayerPrefs.GetInt("PeakMod_Challenge_Saved", 0));
        Assert.False(RandomCustomRunPlugin.IsChallengeRunActive);
    }

    [Fact]
    public void Achievements_AreBlockedInCustomRuns_ButNotInTheRandomRun()
    {
        RunSettings.IsCustomRun = true;
        AchievementManager achievements = new GameObject("Achievements").AddComponent<AchievementManager>();
        RandomCustomRunPlugin.IsChallengeRunActive = true;
        achievements.TryCompleteAscent(1);
        // The completion above ended the random run
        achievements.TryCompleteAscent(2);
        Assert.Equal(new[] { 1 }, achievements.awardedAscents);
    }

    [Fact]
    public void Host_PublishesTheFlag_ToTheRoomAndTheLobby()
    {
        PhotonNetwork.CurrentRoom = new Room();
        PhotonNetwork.IsMasterClient = true;
        Session.IsHost = true;
        Matchmaking.LobbyId = 7;
        RandomCustomRunPlugin.IsChallengeRunActive = true;
        Assert.Equal(true, PhotonNetwork.CurrentRoom.CustomProperties["PeakMod_Challenge"]);
        Assert.True(Matchmaking.TryGetLobbyData(7, "PeakMod_Challenge", out string flag) && flag == "1");
    }

    [Theory]
    [InlineData(true)]
    [InlineData(1)]
    [InlineData("1")]
    public void Player_ReadsTheFlag_FromTheRoom(object value)
    {
        PhotonNetwork.CurrentRoom = new Room();
        PhotonNetwork.CurrentRoom.CustomProperties["PeakMod_Challenge"] = "0";
        Assert.False(RandomCustomRunPlugin.IsChallengeRunActive);
        PhotonNetwork.CurrentRoom.CustomProperties["PeakMod_Challenge"] = value;
        Assert.True(RandomCustomRunPlugin.IsChallengeRunActive);
    }

    [Fact]
    public void Player_ReadsTheFlag_FromTheLobby()
    {
        Matchmaking.LobbyId = 9;
        Matchmaking.TrySetLobbyData("PeakMod_Challenge", "0");
        Assert.False(RandomCustomRunPlugin.IsChallengeRunActive);
        Matchmaking.TrySetLobbyData("PeakMod_Challenge", "1");
        Assert.True(RandomCustomRunPlugin.IsChallengeRunActive);
    }
}
