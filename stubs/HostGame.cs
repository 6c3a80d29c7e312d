// Stand-in for the host game's own classes: plain behaviour, only the members that the plugin, the example
// and the tests use. The methods the plugin patches keep their names and parameter names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

public class NextLevelUI : MonoBehaviour
{
    public TMP_Text timer;
    private void Start() { }
    private void Update() { }
}

public class AscentUI : MonoBehaviour
{
    public TMP_Text text;
    private void Start() { }
}

public class BoardingPass : MonoBehaviour
{
    public TMP_Text ascentDesc;
    public void UpdateAscent() { }
}

public class MenuWindow : MonoBehaviour
{
    public bool isOpen = true;

    // Closes the window when pause or cancel was pressed
    public void TestCloseViaInput()
    {
        bool pause = Character.localCharacter && Character.localCharacter.input.pauseWasPressed;
        bool cancel = UIInputHandler.Instance != null && UIInputHandler.Instance.cancelWasPressed;
        if (pause || cancel) isOpen = false;
    }
}

public class CustomOptionsWindow : MenuWindow
{
    public GameObject miniRunOptions;
    private void Start() { }
}

public class CharacterInput
{
    public bool pauseWasPressed;
}

public class Character : MonoBehaviour
{
    public static Character localCharacter;
    public CharacterInput input = new CharacterInput();
}

public class UIInputHandler : MonoBehaviour
{
    public static UIInputHandler Instance;
    public bool cancelWasPressed;
    private void Awake() => Instance = this;
}

public class AchievementManager : MonoBehaviour
{
    public readonly List<int> awardedAscents = new List<int>();

    // Awards the ascent unless the run settings block achievements
    public void TryCompleteAscent(int ascent)
    {
        if (!RunSettings.blockingAchievements) awardedAscents.Add(ascent);
    }
}

public static class RunSettings
{
    public enum SETTINGTYPE { MiniRun, MiniRunBiome, GameMode, GrappleMode, ChaosItems, HelpingHand, TimeScale, PetrifyDamage }

    // Default and max of each setting, in the order of SETTINGTYPE
    private static readonly int[] defaultValues = { 0, 0, 0, 0, 0, 0, 0, 2 };
    private static readonly int[] maxValues = { 1, 3, 2, 1, 1, 1, 1, 3 };
    private static readonly Dictionary<string, int> values = new Dictionary<string, int>();

    public static bool IsCustomRun;
    // Not inlined, so that the plugin's patch of this getter holds inside other patched methods
    public static bool blockingAchievements { [MethodImpl(MethodImplOptions.NoInlining)] get => IsCustomRun; }

    // The setting names and Item_<name> of each item in the database, sorted
    public static List<string> alphabetizedIndices =>
        Enum.GetNames(typeof(SETTINGTYPE))
            .Concat(ItemDatabase.Instance == null ? new string[0] : ItemDatabase.Instance.itemLookup.Values.Select(i => "Item_" + i.name))
            .OrderBy(s => s, StringComparer.Ordinal).ToList();

    public static int GetDefaultValue(SETTINGTYPE type) => defaultValues[(int)type];
    public static int GetMaxValue(SETTINGTYPE type) => maxValues[(int)type];

    // Outside a custom run a setting reads its default, unless the stored value is asked for
    public static int GetValue(SETTINGTYPE type, bool evenOutsideCustomRun)
    {
        if (!IsCustomRun && !evenOutsideCustomRun) return GetDefaultValue(type);
        return values.TryGetValue(type.ToString(), out int v) ? v : GetDefaultValue(type);
    }

    public static void SetValue(SETTINGTYPE type, int value) => values[type.ToString()] = value;
    public static void SetItemValue(string itemName, int value) => values["Item_" + itemName] = value;

    // Writes every setting to the player's preferences, as RunSettings_<name>
    public static void SaveToDisk()
    {
        foreach (KeyValuePair<string, int> kv in values) PlayerPrefs.SetInt("RunSettings_" + kv.Key, kv.Value);
        PlayerPrefs.Save();
    }
}

public enum Rarity { Common, Uncommon, Rare }

public enum SpawnPool { Luggage, Chaos }

public class LootData : MonoBehaviour
{
    private static readonly System.Random random = new System.Random();

    public Rarity Rarity;
    public SpawnPool spawnPool;
    public static Dictionary<Rarity, int> RarityWeights = new Dictionary<Rarity, int> { { Rarity.Common, 100 }, { Rarity.Uncommon, 40 }, { Rarity.Rare, 10 } };
    public static Dictionary<SpawnPool, Dictionary<ushort, int>> AllSpawnWeightData;

    // Fills each item's pool with its rarity weight
    public static void PopulateLootData()
    {
        AllSpawnWeightData = new Dictionary<SpawnPool, Dictionary<ushort, int>>();
        foreach (KeyValuePair<ushort, Item> kv in ItemDatabase.Instance.itemLookup)
        {
            LootData data = kv.Value.GetComponent<LootData>();
            if (data == null) continue;
            if (!AllSpawnWeightData.TryGetValue(data.spawnPool, out Dictionary<ushort, int> weights))
                AllSpawnWeightData[data.spawnPool] = weights = new Dictionary<ushort, int>();
            weights[kv.Key] = RarityWeights[data.Rarity];
        }
    }

    // Picks count items from the pool, each by its weight
    public static List<ushort> GetRandomItems(SpawnPool spawnPool, int count)
    {
        List<ushort> picked = new List<ushort>();
        if (AllSpawnWeightData == null || !AllSpawnWeightData.TryGetValue(spawnPool, out Dictionary<ushort, int> weights)) return picked;
        int total = weights.Values.Sum();
        for (int i = 0; i < count && total > 0; i++)
        {
            int roll = random.Next(total);
            picked.Add(weights.First(w => (roll -= w.Value) < 0).Key);
        }
        return picked;
    }
}

public class ItemDatabase
{
    public static ItemDatabase Instance;
    public Dictionary<ushort, Item> itemLookup = new Dictionary<ushort, Item>();
}

public class Item : MonoBehaviour { }

public class CharacterAfflictions : MonoBehaviour
{
    public enum STATUSTYPE { Injury, Petrified }

    public float[] currentStatuses = new float[2];
    public int petrifyCount;

    public void AddStatus(STATUSTYPE statusType, float amount) => currentStatuses[(int)statusType] += amount;
    public void AddPetrify(int petrify) => petrifyCount += petrify;
}

// An option of the custom options window; RestoreDefault re-reads its setting
public class CustomOptionBase : MonoBehaviour
{
    public RunSettings.SETTINGTYPE settingType;
    public int value;
    public void RestoreDefault() => value = RunSettings.GetValue(settingType, true);
}

public class CustomOptionToggle : CustomOptionBase { }

public class CustomOptionMulti : CustomOptionBase { }

public class CustomOptionTooltip : MonoBehaviour
{
    public string id;
    public TMP_Text text;

    public void ShowTooltip()
    {
        text.SetText(LocalizedText.GetText(id, true));
        text.gameObject.SetActive(true);
    }
}

public class LocalizedText : MonoBehaviour
{
    public enum Language { ENGLISH, RUSSIAN }

    public static Language CURRENT_LANGUAGE;
    public static Dictionary<string, string> table = new Dictionary<string, string>();

    // The text of the id, or, when the table lacks it, the id itself or nothing
    public static string GetText(string id, bool idWhenMissing)
    {
        return table.TryGetValue(id, out string text) ? text : idWhenMissing ? id : "";
    }
}

// The lobby's data, in memory
public static class Matchmaking
{
    public static ulong LobbyId;
    private static readonly Dictionary<ulong, Dictionary<string, string>> lobbies = new Dictionary<ulong, Dictionary<string, string>>();

    public static bool TryGetLobbyData(ulong lobbyId, string key, out string value)
    {
        value = null;
        return lobbies.TryGetValue(lobbyId, out Dictionary<string, string> data) && data.TryGetValue(key, out value);
    }

    // Writes to the lobby the player is in
    public static bool TrySetLobbyData(string key, string value)
    {
        if (LobbyId == 0) return false;
        if (!lobbies.TryGetValue(LobbyId, out Dictionary<string, string> data)) lobbies[LobbyId] = data = new Dictionary<string, string>();
        data[key] = value;
        return true;
    }
}

public static class Session
{
    public static bool IsHost;
}

// Host namespaces that the plugin's using lines name; none of the classes above lives in them
namespace Peak.Network.NetCode { public class Placeholder { } }
namespace Zorro.Core { public class Placeholder { } }
