/*
 * Checks what the mod's screen patches show: the plugin load, the next-run board beside the
 * next-level timer, the ascent title, the boarding pass text and the option tooltips. Each test
 * builds its own host objects with Child. It then drives the patches by sending Start and Update
 * by hand or by stepping the engine loop, so the order of those calls in each test sets what is
 * checked.
 */
using System.Linq;
using HarmonyLib;
using PeakRandomCustomRunMod;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The load, the next-run board, the ascent title, the boarding pass and the tooltips
public class ScreenTests : HostTest
{
    [Fact]
    public void Load_KeepsItselfHiddenAcrossScenes_AndAppliesEveryPatch()
    {
        // Loading a scene before the checks shows the plugin object and its component outlive a
        // scene change.
        SceneManager.LoadScene("Next");
        Assert.True(PluginObject.GetComponent<RandomCustomRunPlugin>());
        Assert.Equal(HideFlags.HideAndDontSave, PluginObject.hideFlags);

        // Gathers the declaring class of every prefix and postfix now applied, across all patched
        // methods.
        var applied = Harmony.GetAllPatchedMethods().Select(Harmony.GetPatchInfo)
            .SelectMany(p => p.Prefixes.Concat(p.Postfixes)).Select(p => p.PatchMethod.DeclaringType).ToHashSet();
        // Counts only classes that carry the HarmonyPatch attribute themselves. Each one must
        // appear in the applied set, so a class whose patches failed to apply is caught.
        var patchClasses = typeof(RandomCustomRunPlugin).Assembly.GetTypes().Where(t => t.IsDefined(typeof(HarmonyPatch), false)).ToList();
        Assert.Equal(12, patchClasses.Count);
        Assert.All(patchClasses, t => Assert.Contains(t, applied));
    }

    private static NextLevelUI TimerBlock(Transform hud, bool withHeader)
    {
        NextLevelUI ui = Child<NextLevelUI>("NextLevel", hud);
        if (withHeader) Child<TMP_Text>("Header", ui.transform);
        ui.timer = Child<TMP_Text>("Timer", ui.transform);
        return ui;
    }

    [Fact]
    public void Board_ShowsHeaderAndTime_OnlyWhileTheTimerShowsATime()
    {
        Transform hud = new GameObject("HUD").transform;
        NextLevelUI ui = TimerBlock(hud, true);
        ui.gameObject.SendMessage("Start");
        // A second Start must reuse the board rather than add one. The count of 4 is Header and
        // Timer plus the board's two texts.
        ui.gameObject.SendMessage("Start");
        GameObject board = hud.Find("RandomRunFlightBoardBlock").gameObject;
        Assert.Equal(4, hud.GetComponentsInChildren<TMP_Text>(true).Length);
        TMP_Text[] texts = board.GetComponentsInChildren<TMP_Text>(true);

        ui.timer.text = "05:42";
        ui.gameObject.SendMessage("Update");
        Assert.True(board.activeSelf);
        Assert.Equal("NEW RANDOM RUN IN", texts[0].text);
        Assert.Equal("05:42", texts[1].text);

        // A timer reading that is not a time hides the board.
        ui.timer.text = "-- -- --";
        ui.gameObject.SendMessage("Update");
        Assert.False(board.activeSelf);
    }

    [Fact]
    public void Board_WithOneText_MergesHeaderAndTime_InRussian()
    {
        LocalizedText.CURRENT_LANGUAGE = LocalizedText.Language.RUSSIAN;
        Transform hud = new GameObject("HUD").transform;
        NextLevelUI ui = TimerBlock(hud, false);
        ui.gameObject.SendMessage("Start");
        ui.timer.text = "01:00";
        ui.gameObject.SendMessage("Update");
        // Without a header the board has one text, so header and time are joined into it.
        Assert.Equal("НОВЫЙ СЛУЧАЙНЫЙ ЗАБЕГ ЧЕРЕЗ 01:00", hud.Find("RandomRunFlightBoardBlock").GetComponentsInChildren<TMP_Text>(true)[0].text);
    }

    [Fact]
    public void AscentTitle_ReadsRandomRun_WhenTheFlagArrivesLate()
    {
        RunSettings.IsCustomRun = true;
        AscentUI ui = new GameObject("Ascent").AddComponent<AscentUI>();
        ui.text = Child<TMP_Text>("Title", ui.transform);
        ui.text.text = "ASCENT 1";
        ui.gameObject.SendMessage("Start");
        // Half a second with no flag leaves the title alone. The next step, once the flag is set,
        // rewrites it, so the title is checked again after Start.
        EngineLoop.Step(0.5f);
        Assert.Equal("ASCENT 1", ui.text.text);

        RandomCustomRunPlugin.IsChallengeRunActive = true;
        EngineLoop.Step(0.5f);
        Assert.Equal("RANDOM RUN", ui.text.text);
    }

    [Fact]
    public void BoardingPass_ShrinksCustomRunText_AndRestoresItsSizeOtherwise()
    {
        BoardingPass pass = new GameObject("Pass").AddComponent<BoardingPass>();
        pass.ascentDesc = Child<TMP_Text>("Desc", pass.transform);
        pass.ascentDesc.fontSize = 30f;
        RunSettings.IsCustomRun = true;
        pass.UpdateAscent();
        // A second call must not shrink the font again: 30 becomes 27, not 24.3.
        pass.UpdateAscent();
        Assert.StartsWith("CUSTOMIZE YOUR EXPEDITION", pass.ascentDesc.text);
        Assert.Equal(27f, pass.ascentDesc.fontSize);

        RunSettings.IsCustomRun = false;
        pass.UpdateAscent();
        // Outside a custom run the font goes back to the size it had before.
        Assert.Equal(30f, pass.ascentDesc.fontSize);
    }

    private static CustomOptionTooltip Tooltip(string option, bool withText)
    {
        CustomOptionTooltip tooltip = Child<CustomOptionTooltip>("Tooltip", new GameObject(option).transform);
        if (withText) tooltip.text = Child<TMP_Text>("Text", tooltip.transform);
        return tooltip;
    }

    [Fact]
    public void Tooltips_HidePetrificationAndRevival_AndGiveChaosAndSpeedTheirText()
    {
        foreach (string option in new[] { "Petrification", "Revival" })
        {
            CustomOptionTooltip hidden = Tooltip(option, true);
            hidden.ShowTooltip();
            Assert.False(hidden.text.gameObject.activeSelf);
            // The text is hidden and never written, so it stays null.
            Assert.Null(hidden.text.text);
        }

        CustomOptionTooltip speed = Tooltip("Speed", true);
        speed.ShowTooltip();
        Assert.StartsWith("Everything moves twice as fast", speed.text.text);

        // A tooltip without a text borrows another's
        CustomOptionTooltip chaos = Tooltip("Option", false);
        // The text is chosen by the setting type of the toggle on the tooltip's parent.
        chaos.transform.parent.gameObject.AddComponent<CustomOptionToggle>().settingType = RunSettings.SETTINGTYPE.ChaosItems;
        chaos.ShowTooltip();
        Assert.NotNull(chaos.text);
        Assert.Equal("Any luggage can drop absolutely any item in the game.", chaos.text.text);

        // Other options fall back to the localized table, looked up by the tooltip's id.
        LocalizedText.table["HUNGER_TIP"] = "Food matters.";
        CustomOptionTooltip other = Tooltip("Hunger", true);
        other.id = "HUNGER_TIP";
        other.ShowTooltip();
        Assert.Equal("Food matters.", other.text.text);
    }
}
