using Photon.Pun;
using PeakRandomCustomRunMod;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The patches and the host's statics are shared
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the plugin once, as the example does, and resets the host's statics before each test
public abstract class HostTest
{
    protected static readonly GameObject PluginObject;

    static HostTest()
    {
        PluginObject = new GameObject("BepInEx_Manager");
        PluginObject.AddComponent<RandomCustomRunPlugin>();
    }

    protected HostTest()
    {
        SceneManager.LoadScene("Test");
        PlayerPrefs.DeleteAll();
        RunSettings.IsCustomRun = false;
        LocalizedText.CURRENT_LANGUAGE = LocalizedText.Language.ENGLISH;
        PhotonNetwork.CurrentRoom = null;
        PhotonNetwork.IsMasterClient = false;
        Session.IsHost = false;
        Matchmaking.LobbyId = 0;
        RandomCustomRunPlugin.IsChallengeRunActive = false;
        Character.localCharacter = null;
        ItemDatabase.Instance = null;
        LootData.AllSpawnWeightData = null;
    }

    protected static T Child<T>(string name, Transform parent) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }
}
