// The start: does the host's part (the loader, then the host game's screens) and prints what came back.
using System;
using PeakRandomCustomRunMod;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

T Child<T>(string name, Transform parent) where T : Component, new()
{
    GameObject go = new GameObject(name);
    go.transform.SetParent(parent);
    return go.AddComponent<T>();
}

// As BepInEx does: the plugin on a new GameObject; its Awake applies the patches
new GameObject("BepInEx_Manager").AddComponent<RandomCustomRunPlugin>();

// The next-level timer block, its timer reading a time; Unity sends Start, then Update
GameObject hud = new GameObject("HUD");
NextLevelUI nextLevel = Child<NextLevelUI>("NextLevel", hud.transform);
Child<TMP_Text>("Header", nextLevel.transform).text = "NEXT LEVEL IN";
nextLevel.timer = Child<TMP_Text>("Timer", nextLevel.transform);
nextLevel.timer.text = "05:42";
nextLevel.gameObject.SendMessage("Start");
nextLevel.gameObject.SendMessage("Update");
TMP_Text[] board = hud.transform.Find("RandomRunFlightBoardBlock").GetComponentsInChildren<TMP_Text>(true);
Console.WriteLine($"Board: {board[0].text} {board[1].text}");

// The custom options window: a button, a toggle, a multi option and the mini-run submenu
ItemDatabase.Instance = new ItemDatabase();
foreach (string item in new[] { "Rope", "Lantern", "Compass" })
    ItemDatabase.Instance.itemLookup[(ushort)ItemDatabase.Instance.itemLookup.Count] = new GameObject(item).AddComponent<Item>();
GameObject windowObj = new GameObject("CustomOptionsWindow");
CustomOptionsWindow window = windowObj.AddComponent<CustomOptionsWindow>();
Child<TMP_Text>("Label", Child<Button>("BackButton", windowObj.transform).transform).text = "BACK";
Child<CustomOptionToggle>("ChaosItems", windowObj.transform).settingType = RunSettings.SETTINGTYPE.ChaosItems;
Child<CustomOptionMulti>("PetrifyDamage", windowObj.transform).settingType = RunSettings.SETTINGTYPE.PetrifyDamage;
window.miniRunOptions = new GameObject("MiniRunOptions");
window.miniRunOptions.transform.SetParent(windowObj.transform);
windowObj.SendMessage("Start");

Button randomRun = windowObj.transform.Find("RandomRunButton").GetComponent<Button>();
TMP_Text label = randomRun.GetComponentsInChildren<TMP_Text>(true)[0];
Console.WriteLine($"Button: {label.text}");
randomRun.onClick.Invoke();
while (CustomOptionsWindowPatch.IsCountingDown)
{
    Console.WriteLine($"  {label.text}");
    EngineLoop.Step(1f);
}
foreach (string setting in RunSettings.alphabetizedIndices)
    Console.WriteLine($"  {setting} = {PlayerPrefs.GetInt("RunSettings_" + setting, -1)}");
Console.WriteLine($"Mini-run submenu shown: {window.miniRunOptions.activeSelf}");
Console.WriteLine($"Random run active: {RandomCustomRunPlugin.IsChallengeRunActive}");
