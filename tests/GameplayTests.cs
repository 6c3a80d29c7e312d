using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Chaos loot, the petrification setting and the localized texts
public class GameplayTests : HostTest
{
    private static void Items()
    {
        ItemDatabase.Instance = new ItemDatabase();
        Item common = new GameObject("Rope").AddComponent<Item>();
        common.gameObject.AddComponent<LootData>().Rarity = Rarity.Common;
        Item rare = new GameObject("Idol").AddComponent<Item>();
        rare.gameObject.AddComponent<LootData>().Rarity = Rarity.Rare;
        ItemDatabase.Instance.itemLookup[1] = common;
        ItemDatabase.Instance.itemLookup[2] = rare;
        ItemDatabase.Instance.itemLookup[3] = new GameObject("Note").AddComponent<Item>();
    }

    [Fact]
    public void ChaosPool_HoldsEveryItem_WeightedByRarity()
    {
        Items();
        LootData.PopulateLootData();
        var chaos = LootData.AllSpawnWeightData[SpawnPool.Chaos];
        Assert.Equal(new Dictionary<ushort, int> { { 1, 100 }, { 2, 10 }, { 3, 50 } }, chaos);
        Assert.Equal(new ushort[] { 1, 2 }, LootData.AllSpawnWeightData[SpawnPool.Luggage].Keys.OrderBy(k => k));
    }

    [Fact]
    public void EmptyChaosPool_IsFilledAgain_BeforeLootIsDrawn()
    {
        Items();
        LootData.AllSpawnWeightData = new Dictionary<SpawnPool, Dictionary<ushort, int>> { { SpawnPool.Chaos, new Dictionary<ushort, int>() } };
        List<ushort> loot = LootData.GetRandomItems(SpawnPool.Chaos, 5);
        Assert.Equal(5, loot.Count);
        Assert.All(loot, id => Assert.InRange(id, (ushort)1, (ushort)3));
    }

    [Theory]
    [InlineData(0, 0f, 0)]
    [InlineData(1, 5f, 2)]
    [InlineData(2, 10f, 3)]
    [InlineData(3, 16f, 5)]
    public void PetrifySetting_ScalesPetrifyOnly(int setting, float status, int count)
    {
        RunSettings.IsCustomRun = true;
        RunSettings.SetValue(RunSettings.SETTINGTYPE.PetrifyDamage, setting);
        CharacterAfflictions afflictions = new GameObject("Player").AddComponent<CharacterAfflictions>();
        afflictions.AddStatus(CharacterAfflictions.STATUSTYPE.Petrified, 10f);
        afflictions.AddStatus(CharacterAfflictions.STATUSTYPE.Injury, 10f);
        afflictions.AddPetrify(3);
        Assert.Equal(status, afflictions.currentStatuses[(int)CharacterAfflictions.STATUSTYPE.Petrified], 3);
        Assert.Equal(10f, afflictions.currentStatuses[(int)CharacterAfflictions.STATUSTYPE.Injury]);
        Assert.Equal(count, afflictions.petrifyCount);
    }

    [Fact]
    public void GetText_GivesThePluginsText_ForChaosTimeScaleAndSpeed()
    {
        LocalizedText.table["MOVE"] = "Move";
        Assert.Equal("Any luggage can drop absolutely any item in the game.", LocalizedText.GetText("tip_chaos", true));
        Assert.StartsWith("Everything moves twice as fast", LocalizedText.GetText("TIMESCALE_DESC", true));
        LocalizedText.CURRENT_LANGUAGE = LocalizedText.Language.RUSSIAN;
        Assert.StartsWith("Все движется в два раза быстрее", LocalizedText.GetText("Speed", true));
        Assert.Equal("Move", LocalizedText.GetText("MOVE", true));
    }
}
