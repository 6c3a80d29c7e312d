/*
 * Harmony patches that change the game's UI, loot and status rules around custom runs and the
 * random challenge run. Most of them are gated by RunSettings.IsCustomRun or
 * RandomCustomRunPlugin.IsChallengeRunActive. The NextLevelUI pair works as a unit: Start clones
 * the timer block once into a second board and keeps static references to it, and Update then
 * mirrors the live timer into that board. Other patches do several jobs: they retitle the ascent
 * screen and reword the boarding pass, keep the options window open during a countdown, record a
 * finished challenge in PlayerPrefs, unblock achievements, build a Chaos loot pool, scale
 * petrification, and override tooltip and localized text.
 */
using Photon.Pun;
using Photon.Realtime;
using Peak.Network.NetCode;
using BepInEx;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;
using Zorro.Core;

namespace PeakRandomCustomRunMod
{
    // Динамически накладываем текст запуска сессии для блока "НОВЫЙ СЛУЧАЙНЫЙ ЗАБЕГ ЧЕРЕЗ MM:SS" в таймере высадки
    [HarmonyPatch(typeof(NextLevelUI))]
    public static class NextLevelUIPatch
    {
        /// <summary>
        /// The cloned board is static, so every NextLevelUI shares one reference. Postfix_Start
        /// sets it, and Postfix_Update does nothing while it is null.
        /// </summary>
        private static GameObject _randomRunBoardObj;
        /// <summary>
        /// The label that receives the countdown. If the clone has only one text component, this
        /// label holds the header and the time together.
        /// </summary>
        private static TMP_Text _randomRunTimerTmp;
        /// <summary>
        /// Stays null in the one-text case, which makes Postfix_Update use single-line mode.
        /// </summary>
        private static TMP_Text _randomRunHeaderTmp;

        /// <summary>
        /// Runs after the game's Start. It either adopts an existing clone under the same parent or
        /// creates one, so running Start again does not stack duplicate boards.
        /// </summary>
        [HarmonyPatch("Start")]
        [HarmonyPostfix]
        public static void Postfix_Start(NextLevelUI __instance)
        {
            try
            {
                if (__instance == null) return;
                Transform parent = __instance.transform.parent;
                if (parent == null) return;

                // Ищем в родительском блоке уже созданный шильдик случайного забега
                Transform existingBlock = parent.Find("RandomRunFlightBoardBlock");
                // When a board with this name already exists, only the reference is refreshed.
                // Stripping components and positioning are done only when the clone is first
                // created.
                if (existingBlock != null)
                {
                    _randomRunBoardObj = existingBlock.gameObject;
                }
                else
                {
                    // Instantiate copies the whole object, NextLevelUI included, under the same
                    // parent as the original.
                    _randomRunBoardObj = UnityEngine.Object.Instantiate(__instance.gameObject, parent);
                    _randomRunBoardObj.name = "RandomRunFlightBoardBlock";

                    // Удаляем копии компонентов NextLevelUI и LocalizedText клона
                    NextLevelUI nlu = _randomRunBoardObj.GetComponent<NextLevelUI>();
                    // DestroyImmediate removes the copied NextLevelUI before its Start can run, so
                    // neither this postfix nor Postfix_Update ever runs for the clone itself.
                    if (nlu != null) UnityEngine.Object.DestroyImmediate(nlu);
                    
                    // Passing true also finds LocalizedText on inactive children. Removing them
                    // leaves the cloned labels with only the text written by Postfix_Update.
                    LocalizedText[] localizedTexts = _randomRunBoardObj.GetComponentsInChildren<LocalizedText>(true);
                    for (int i = 0; i < localizedTexts.Length; i++)
                    {
                        if (localizedTexts[i] != null) UnityEngine.Object.DestroyImmediate(localizedTexts[i]);
                    }

                    // Позиционируем шильдик под родительским блоком, сформировав единый стек
                    RectTransform rectClone = _randomRunBoardObj.GetComponent<RectTransform>();
                    RectTransform rectOriginal = __instance.GetComponent<RectTransform>();
                    if (rectClone != null && rectOriginal != null)
                    {
                        // Copying the anchors and pivot makes the clone's anchoredPosition use the
                        // same reference frame as the original, so a vertical offset alone stacks
                        // it below.
                        rectClone.anchorMin = rectOriginal.anchorMin;
                        rectClone.anchorMax = rectOriginal.anchorMax;
                        rectClone.pivot = rectOriginal.pivot;
                        
                        // The offset is the original height plus 16 padding, with a floor of 55.
                        // For example, a height of 30 gives 46, which rises to 55, while a height
                        // of 50 gives 66.
                        float blockHeight = Mathf.Max(55f, rectOriginal.sizeDelta.y + 16f);
                        rectClone.anchoredPosition = new Vector2(rectOriginal.anchoredPosition.x, rectOriginal.anchoredPosition.y - blockHeight);
                    }

                    // Ставим новый шильдик сразу после исходного блока в иерархии
                    _randomRunBoardObj.transform.SetSiblingIndex(__instance.transform.GetSiblingIndex() + 1);
                }

                if (_randomRunBoardObj != null)
                {
                    // The board starts hidden, and Postfix_Update shows it only once the real
                    // timer shows a value.
                    _randomRunBoardObj.SetActive(false);
                    TMP_Text[] texts = _randomRunBoardObj.GetComponentsInChildren<TMP_Text>(true);
                    if (texts != null)
                    {
                        // Text components are taken in hierarchy order: with two or more, the
                        // first becomes the header and the second the timer; with exactly one,
                        // that one is the timer.
                        if (texts.Length >= 2)
                        {
                            _randomRunHeaderTmp = texts[0];
                            _randomRunTimerTmp = texts[1];
                        }
                        else if (texts.Length == 1)
                        {
                            _randomRunTimerTmp = texts[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error is logged rather than thrown, so the game's own Start result stands and
                // the board may stay unset.
                RandomCustomRunPlugin.Logger.LogError("Error in NextLevelUI Postfix_Start: " + ex);
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch("Update")]
        public static void Postfix_Update(NextLevelUI __instance)
        {
            try
            {
                if (__instance == null || __instance.timer == null || _randomRunBoardObj == null) return;

                // The board is visible only when the original block and its timer are both active
                // in the hierarchy and the timer shows something other than empty or the
                // placeholder "-- -- --".
                bool isVisible = __instance.gameObject.activeInHierarchy && __instance.timer.gameObject.activeInHierarchy && 
                                 !string.IsNullOrEmpty(__instance.timer.text) && __instance.timer.text != "-- -- --";
                                 
                // SetActive is called only when the state actually changes, not on every frame.
                if (_randomRunBoardObj.activeSelf != isVisible)
                {
                    _randomRunBoardObj.SetActive(isVisible);
                }

                if (!isVisible) return;

                bool isRussian = (LocalizedText.CURRENT_LANGUAGE == LocalizedText.Language.RUSSIAN);
                string timeStr = __instance.timer.text;

                // Two-label mode puts the header and the time in separate labels. Colors are
                // copied every frame so the board follows any color change on the original timer.
                if (_randomRunHeaderTmp != null && _randomRunTimerTmp != null)
                {
                    _randomRunHeaderTmp.text = isRussian ? "НОВЫЙ СЛУЧАЙНЫЙ ЗАБЕГ ЧЕРЕЗ" : "NEW RANDOM RUN IN";
                    _randomRunHeaderTmp.color = __instance.timer.color;

                    _randomRunTimerTmp.text = timeStr;
                    _randomRunTimerTmp.color = __instance.timer.color;
                }
                else if (_randomRunTimerTmp != null)
                {
                    // Single-label mode joins the header and the time. For example, a timer of
                    // "05:00" gives "NEW RANDOM RUN IN 05:00".
                    _randomRunTimerTmp.text = isRussian ? "НОВЫЙ СЛУЧАЙНЫЙ ЗАБЕГ ЧЕРЕЗ " + timeStr : "NEW RANDOM RUN IN " + timeStr;
                    _randomRunTimerTmp.color = __instance.timer.color;
                }
            }
            catch { }
        }
    }

    // Перехватываем заголовок Ascent UI (Новый Старт / Классический Старт)
    [HarmonyPatch(typeof(AscentUI), "Start")]
    public static class AscentUIPatch
    {
        /// <summary>
        /// The coroutine runs on the AscentUI itself, so it stops when that object is destroyed or
        /// disabled.
        /// </summary>
        public static void Postfix(AscentUI __instance)
        {
            try
            {
                if (__instance == null || __instance.text == null) return;

                __instance.StartCoroutine(UpdateTitleRoutine(__instance));
            }
            catch { }
        }

        private static IEnumerator UpdateTitleRoutine(AscentUI ui)
        {
            // Polls up to 20 times with 0.5 s real-time waits, about ten seconds in all. Both
            // flags are re-read on every pass, so a flag that becomes true after Start still takes
            // effect within that window.
            for (int i = 0; i < 20; i++)
            {
                if (ui == null || ui.text == null) yield break;
                // The title changes only when the run is both custom and a challenge; after one
                // change the loop ends. If neither condition becomes true in time, the game's
                // title stays.
                if (RunSettings.IsCustomRun && RandomCustomRunPlugin.IsChallengeRunActive)
                {
                    bool isRussian = (LocalizedText.CURRENT_LANGUAGE == LocalizedText.Language.RUSSIAN);
                    ui.text.text = isRussian ? "СЛУЧАЙНЫЙ ЗАБЕГ" : "RANDOM RUN";
                    yield break;
                }
                // WaitForSecondsRealtime ignores Time.timeScale, so the polling rate does not
                // change with game speed.
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }

    // Заменить текст в самом окне высадки (BoardingPass)
    [HarmonyPatch(typeof(BoardingPass), "UpdateAscent")]
    public static class BoardingPassPatch
    {
        /// <summary>
        /// This is the game's own size, captured once and shared by all BoardingPass instances, so
        /// every reduction starts from it.
        /// </summary>
        private static float _originalAscentDescFontSize = 0f;
        /// <summary>
        /// Without this guard, each UpdateAscent call would re-capture the already reduced size and
        /// shrink the text by 3 more every time.
        /// </summary>
        private static bool _originalFontSizeCaptured = false;

        public static void Postfix(BoardingPass __instance)
        {
            try
            {
                if (__instance == null || __instance.ascentDesc == null) return;

                if (!_originalFontSizeCaptured)
                {
                    _originalAscentDescFontSize = __instance.ascentDesc.fontSize;
                    _originalFontSizeCaptured = true;
                }

                // Custom runs get the mod's description at a smaller size, and any other ascent
                // gets the captured size back.
                if (RunSettings.IsCustomRun)
                {
                    bool isRussian = (LocalizedText.CURRENT_LANGUAGE == LocalizedText.Language.RUSSIAN);
                    __instance.ascentDesc.text = isRussian ? 
                        "НАСТРОЙТЕ ЭКСПЕДИЦИЮ ПО СВОЕМУ ВКУСУ ИЛИ ИСПЫТАЙТЕ СЕБЯ В ЕЖЕДНЕВНОМ СЛУЧАЙНОМ ЗАБЕГЕ!" : 
                        "CUSTOMIZE YOUR EXPEDITION TO YOUR LIKING OR CHALLENGE YOURSELF IN THE DAILY RANDOM RUN!";
                    
                    // The reduction is 3 with a floor of 10. For example, 24 becomes 21, and 12
                    // becomes 10 rather than 9.
                    __instance.ascentDesc.fontSize = Mathf.Max(10.0f, _originalAscentDescFontSize - 3.0f);
                }
                else
                {
                    // Only the font size is restored here; the description text is left to the
                    // game.
                    __instance.ascentDesc.fontSize = _originalAscentDescFontSize;
                }
            }
            catch { }
        }
    }

    // Предотвращаем закрытие настроек кастомного рана нажатием Cancel/Pause во время обратного отсчета
    [HarmonyPatch(typeof(MenuWindow))]
    public static class MenuWindowTestClosePatch
    {
        [HarmonyPatch("TestCloseViaInput")]
        [HarmonyPrefix]
        public static bool Prefix_TestCloseViaInput(MenuWindow __instance)
        {
            // Applies only to CustomOptionsWindow while its countdown is running. Returning false
            // skips the game's close check entirely.
            if (CustomOptionsWindowPatch.IsCountingDown && __instance is CustomOptionsWindow)
            {
                // The implicit bool conversion of a Unity object is false for both null and
                // destroyed characters.
                if (Character.localCharacter && Character.localCharacter.input != null)
                {
                    // Clearing both pressed flags consumes this press, so a later check does not
                    // act on it.
                    Character.localCharacter.input.pauseWasPressed = false;
                }
                if (UIInputHandler.Instance != null)
                {
                    UIInputHandler.Instance.cancelWasPressed = false;
                }
                return false;
            }
            return true;
        }
    }

    // Перехватываем процесс завершения вершины (AchievementManager.TryCompleteAscent)
    [HarmonyPatch(typeof(AchievementManager))]
    public static class AchievementManagerChallengePatch
    {
        [HarmonyPatch("TryCompleteAscent")]
        [HarmonyPostfix]
        public static void Postfix_TryCompleteAscent()
        {
            try
            {
                // Runs after every TryCompleteAscent, but records something only while a challenge
                // is active.
                if (RandomCustomRunPlugin.IsChallengeRunActive)
                {
                        // Инкрементируем счетчик побед и записываем дату завершения в PlayerPrefs
                        CustomOptionsWindowPatch.CompletedRandomRunsCount++;
                        DateTime utcNow = DateTime.UtcNow;
                        // Builds an eight-digit year-month-day integer from the UTC date, so each
                        // UTC day has its own PlayerPrefs counter key.
                        int currentDateKey = utcNow.Year * 10000 + utcNow.Month * 100 + utcNow.Day;
                        int prevCount = PlayerPrefs.GetInt("PeakMod_CompletedToday_" + currentDateKey, 0);
                        PlayerPrefs.SetInt("PeakMod_CompletedToday_" + currentDateKey, prevCount + 1);
                        
                        // Removing the saved-challenge keys stops a finished challenge from being
                        // restored, and Save writes PlayerPrefs to disk immediately.
                        PlayerPrefs.DeleteKey("PeakMod_Challenge_Saved");
                        PlayerPrefs.DeleteKey("PeakMod_ChallengeDay");
                        PlayerPrefs.Save();
                    
                    // The flag is cleared after counting, so a second call for the same run does
                    // not count again. Through the setter, a host also publishes false to the room
                    // and the lobby.
                    RandomCustomRunPlugin.IsChallengeRunActive = false;
                }
            }
            catch { }
        }
    }

    // Разрешаем достижения во время случайного забега
    [HarmonyPatch(typeof(RunSettings))]
    public static class RunSettingsBlockingAchievementsPatch
    {
        [HarmonyPrefix]
        [HarmonyPatch(MethodType.Getter)]
        [HarmonyPatch("blockingAchievements")]
        public static bool Prefix_blockingAchievements(ref bool __result)
        {
            // A prefix on the property getter. While a challenge is active it forces the result to
            // false and skips the game's getter; otherwise the game's value is used.
            if (RandomCustomRunPlugin.IsChallengeRunActive)
            {
                __result = false;
                return false;
            }
            return true;
        }
    }

    // Гарантируем, что пул Chaos в LootData.AllSpawnWeightData заполнен
    [HarmonyPatch(typeof(LootData))]
    public static class LootDataPatch
    {
        [HarmonyPostfix]
        [HarmonyPatch("PopulateLootData")]
        public static void Postfix_PopulateLootData()
        {
            try
            {
                // Creates the shared dictionary if the game left it null, so the Chaos entry below
                // always has somewhere to go.
                if (LootData.AllSpawnWeightData == null)
                {
                    LootData.AllSpawnWeightData = new Dictionary<SpawnPool, Dictionary<ushort, int>>();
                }

                // The Chaos pool is rebuilt from scratch on each call from every item in
                // itemLookup. Each item gets its rarity weight when one is known, or 50 when it
                // has no LootData or an unlisted rarity.
                Dictionary<ushort, int> chaosWeights = new Dictionary<ushort, int>();
                if (ItemDatabase.Instance != null && ItemDatabase.Instance.itemLookup != null)
                {
                    foreach (KeyValuePair<ushort, Item> kvp in ItemDatabase.Instance.itemLookup)
                    {
                        if (kvp.Value != null)
                        {
                            LootData lootData = kvp.Value.GetComponent<LootData>();
                            int weight = 50;
                            if (lootData != null && LootData.RarityWeights != null && LootData.RarityWeights.ContainsKey(lootData.Rarity))
                            {
                                weight = LootData.RarityWeights[lootData.Rarity];
                            }
                            chaosWeights[kvp.Key] = weight;
                        }
                    }
                }

                // Replaces any earlier Chaos entry. If itemLookup is missing, the pool is stored
                // empty.
                LootData.AllSpawnWeightData[SpawnPool.Chaos] = chaosWeights;
            }
            catch (Exception ex)
            {
                RandomCustomRunPlugin.Logger.LogError("Ошибка в LootDataPatch.Postfix_PopulateLootData: " + ex);
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch("GetRandomItems")]
        public static void Prefix_GetRandomItems()
        {
            try
            {
                // Fills the pool lazily before a random draw. Calling PopulateLootData runs the
                // postfix above, which builds Chaos; if the item lookup is still empty, this
                // repeats on every draw.
                if (LootData.AllSpawnWeightData == null || !LootData.AllSpawnWeightData.ContainsKey(SpawnPool.Chaos) || LootData.AllSpawnWeightData[SpawnPool.Chaos].Count == 0)
                {
                    LootData.PopulateLootData();
                }
            }
            catch (Exception ex)
            {
                RandomCustomRunPlugin.Logger.LogError("Ошибка в LootDataPatch.Prefix_GetRandomItems: " + ex);
            }
        }
    }

    // Перехватываем нативный Mod: PetrifyDamage в CharacterAfflictions.AddStatus
    [HarmonyPatch]
    public static class PetrifyDamageAddStatusPatch
    {
        [HarmonyTargetMethod]
        public static MethodBase TargetMethod()
        {
            // Scans the public instance methods by reflection and returns the first AddStatus with
            // at least two parameters whose first is a STATUSTYPE. GetMethods does not promise an
            // order, so if several overloads match, which one is chosen is not fixed.
            try
            {
                MethodInfo[] methods = typeof(CharacterAfflictions).GetMethods(BindingFlags.Public | BindingFlags.Instance);
                for (int i = 0; i < methods.Length; i++)
                {
                    if (methods[i].Name == "AddStatus")
                    {
                        ParameterInfo[] pars = methods[i].GetParameters();
                        if (pars.Length >= 2 && pars[0].ParameterType == typeof(CharacterAfflictions.STATUSTYPE))
                        {
                            return methods[i];
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        [HarmonyPrefix]
        public static void Prefix_AddStatus(CharacterAfflictions.STATUSTYPE statusType, ref float amount)
        {
            try
            {
                if (statusType == CharacterAfflictions.STATUSTYPE.Petrified && RunSettings.IsCustomRun)
                {
                    // Modifier 0 blocks petrification, 1 halves it and 3 multiplies it by 1.6; 2
                    // and any other value leave it unchanged. For example, with modifier 3 an
                    // amount of 0.2 becomes 0.32.
                    int modifier = RunSettings.GetValue(RunSettings.SETTINGTYPE.PetrifyDamage, false);
                    switch (modifier)
                    {
                        case 0: // No Petrification
                            amount = 0.0f;
                            break;
                        case 1: // Half amount
                            amount *= 0.5f;
                            break;
                        case 3: // x1.6 amount
                            amount *= 1.6f;
                            break;
                        default: // Normal
                            break;
                    }
                }
            }
            catch { }
        }
    }

    // Перехватываем нативный Mod: PetrifyDamage в CharacterAfflictions.AddPetrify
    [HarmonyPatch(typeof(CharacterAfflictions))]
    public static class PetrifyDamageAddPetrifyPatch
    {
        /// <summary>
        /// Targets only the single-int overload of AddPetrify, which is scaled with the same
        /// modifier table as AddStatus.
        /// </summary>
        [HarmonyPatch("AddPetrify", new Type[] { typeof(int) })]
        [HarmonyPrefix]
        public static void Prefix_AddPetrify(ref int petrify)
        {
            try
            {
                if (RunSettings.IsCustomRun)
                {
                    int modifier = RunSettings.GetValue(RunSettings.SETTINGTYPE.PetrifyDamage, false);
                    switch (modifier)
                    {
                        case 0: // No Petrification
                            petrify = 0;
                            break;
                        case 1: // Half amount
                            // Mathf.RoundToInt rounds halves to even. For example, 3 gives 1.5,
                            // which rounds to 2, and 5 gives 2.5, which also rounds to 2.
                            petrify = Mathf.RoundToInt(petrify * 0.5f);
                            break;
                        case 3: // x1.6 amount
                            // For example, 3 × 1.6 = 4.8, which rounds to 5.
                            petrify = Mathf.RoundToInt(petrify * 1.6f);
                            break;
                        default: // Normal
                            break;
                    }
                }
            }
            catch { }
        }
    }

    [HarmonyPatch(typeof(CustomOptionTooltip))]
    public static class CustomOptionTooltipPatch
    {
        [HarmonyPrefix]
        [HarmonyPatch("ShowTooltip")]
        public static bool Prefix_ShowTooltip(CustomOptionTooltip __instance)
        {
            try
            {
                if (__instance == null) return true;

                // 1. Определяем параметры текущей опции, к которой привязан тултип
                CustomOptionToggle toggle = __instance.GetComponentInParent<CustomOptionToggle>();
                CustomOptionMulti multi = __instance.GetComponentInParent<CustomOptionMulti>();

                string opName = __instance.gameObject.name;
                if (__instance.transform.parent != null)
                    opName += " " + __instance.transform.parent.name;
                
                if (toggle != null)
                    opName += " " + toggle.gameObject.name + " " + toggle.settingType.ToString();
                if (multi != null)
                    opName += " " + multi.gameObject.name + " " + multi.settingType.ToString();

                // 2. Жесткая блокировка переопределения на уровне тултипа для PetrifyDamage и Revival
                if (opName.IndexOf("Petrification", StringComparison.OrdinalIgnoreCase) >= 0 || 
                    opName.IndexOf("Revival", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (__instance.text != null)
                    {
                        __instance.text.gameObject.SetActive(false);
                    }
                    return false; // Пропускаем нативное наполнение тултипа нативными переопределениями
                }

                // 3. Динамический fallback для других опций (Chaos, TimeScale и т.д.)
                if (__instance.text == null)
                {
                    CustomOptionTooltip[] allTooltips = UnityEngine.Object.FindObjectsOfType<CustomOptionTooltip>();
                    for (int i = 0; i < allTooltips.Length; i++)
                    {
                        if (allTooltips[i] != null && allTooltips[i] != __instance && allTooltips[i].text != null)
                        {
                            __instance.text = allTooltips[i].text;
                            break;
                        }
                    }
                }

                bool isRussian = (LocalizedText.CURRENT_LANGUAGE == LocalizedText.Language.RUSSIAN);

                // 4. Безопасно и чисто заменяем текст для опций мода
                if ((opName.IndexOf("Chaos", StringComparison.OrdinalIgnoreCase) >= 0) && __instance.text != null)
                {
                    __instance.text.SetText(isRussian
                        ? "В любых чемоданах может выпасть абсолютно любой предмет из всей игры."
                        : "Any luggage can drop absolutely any item in the game.");
                    __instance.text.gameObject.SetActive(true);
                    return false;
                }
                else if ((opName.IndexOf("TimeScale", StringComparison.OrdinalIgnoreCase) >= 0 || opName.IndexOf("Speed", StringComparison.OrdinalIgnoreCase) >= 0) && __instance.text != null)
                {
                    __instance.text.SetText(isRussian
                        ? "Все движется в два раза быстрее, а голоса в микрофоне становятся писклявыми."
                        : "Everything moves twice as fast, and players' voices become high-pitched squeaks.");
                    __instance.text.gameObject.SetActive(true);
                    return false;
                }
            }
            catch (Exception ex)
            {
                RandomCustomRunPlugin.Logger.LogError("Ошибка в CustomOptionTooltipPatch: " + ex);
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(LocalizedText))]
    public static class LocalizedTextPatch
    {
        [HarmonyPrefix]
        [HarmonyPatch("GetText", new Type[] { typeof(string), typeof(bool) })]
        public static bool Prefix_GetText(string id, ref string __result)
        {
            if (string.IsNullOrEmpty(id)) return true;

            // Uppercasing with the invariant culture makes the checks below case-insensitive for
            // every localization key the game asks for, not only the mod's.
            string upperId = id.ToUpperInvariant();
            bool isRussian = (LocalizedText.CURRENT_LANGUAGE == LocalizedText.Language.RUSSIAN);

            // Перехватываем запросы по кастомным строковым ключам тултипов мода по всей игре
            if (upperId.Contains("CHAOS"))
            {
                // Any key containing CHAOS gets this text and the game's lookup is skipped.
                __result = isRussian 
                    ? "В любых чемоданах может выпасть абсолютно любой предмет из всей игры." 
                    : "Any luggage can drop absolutely any item in the game.";
                return false; // Останавливаем цепочку, возвращаем нужный текст
            }
            else if (upperId.Contains("TIMESCALE") || upperId.Contains("SPEED"))
            {
                __result = isRussian 
                    ? "Все движется в два раза быстрее, а голоса в микрофоне становятся писклявыми." 
                    : "Everything moves twice as fast, and players' voices become high-pitched squeaks.";
                return false;
            }
            
            return true;
        }
    }
}
