using HarmonyLib;
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace PeakRandomCustomRunMod
{
    // Добавляем кнопку "СЛУЧАЙНЫЙ ЗАБЕГ" в окно настроек кастомного рана
    [HarmonyPatch(typeof(CustomOptionsWindow))]
    public static class CustomOptionsWindowPatch
    {
        public static bool IsCountingDown = false;
        public static int CompletedRandomRunsCount = 0;

        [HarmonyPatch("Start")]
        [HarmonyPostfix]
        public static void Postfix_Start(CustomOptionsWindow __instance)
        {
            try
            {
                if (__instance == null) return;

                // Восстанавливаем сегодняшний случайный забег, сохраненный до перезапуска окна
                if (PlayerPrefs.GetInt("PeakMod_Challenge_Saved", 0) == 1 && PlayerPrefs.GetInt("PeakMod_ChallengeDay", 0) == TodayKey())
                {
                    RandomCustomRunPlugin.IsChallengeRunActive = true;
                }

                // The button is a copy of a button of the window, made like the next-run board:
                // one that already exists under the parent is reused.
                Button[] buttons = __instance.GetComponentsInChildren<Button>(true);
                if (buttons.Length == 0) return;
                Transform parent = buttons[0].transform.parent;
                Transform existing = parent.Find("RandomRunButton");
                GameObject buttonObj;
                if (existing != null)
                {
                    buttonObj = existing.gameObject;
                }
                else
                {
                    buttonObj = UnityEngine.Object.Instantiate(buttons[0].gameObject, parent);
                    buttonObj.name = "RandomRunButton";
                    // Copied LocalizedText components would overwrite the label
                    LocalizedText[] localizedTexts = buttonObj.GetComponentsInChildren<LocalizedText>(true);
                    for (int i = 0; i < localizedTexts.Length; i++)
                    {
                        if (localizedTexts[i] != null) UnityEngine.Object.DestroyImmediate(localizedTexts[i]);
                    }
                    buttonObj.transform.SetSiblingIndex(buttons[0].transform.GetSiblingIndex() + 1);
                }

                TMP_Text[] labels = buttonObj.GetComponentsInChildren<TMP_Text>(true);
                TMP_Text label = labels.Length > 0 ? labels[0] : null;
                if (label != null) label.text = ButtonText();

                // Удаляем скопированные обработчики и вешаем запуск обратного отсчета
                Button button = buttonObj.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    // Clicks during the countdown are ignored
                    if (!IsCountingDown) __instance.StartCoroutine(CountdownRoutine(__instance, label));
                });
            }
            catch (Exception ex)
            {
                RandomCustomRunPlugin.Logger.LogError("Ошибка в CustomOptionsWindowPatch.Postfix_Start: " + ex);
            }
        }

        private static IEnumerator CountdownRoutine(CustomOptionsWindow window, TMP_Text label)
        {
            IsCountingDown = true;
            // Realtime seconds, so a modified time scale does not change the countdown.
            for (int i = 3; i > 0; i--)
            {
                if (label != null) label.text = i.ToString();
                yield return new WaitForSecondsRealtime(1f);
            }

            try
            {
                RandomCustomRunPlugin.RandomizeSettings(window);
                RandomCustomRunPlugin.IsChallengeRunActive = true;

                // Сохраняем забег на сегодня; AchievementManagerChallengePatch удаляет эти ключи
                PlayerPrefs.SetInt("PeakMod_Challenge_Saved", 1);
                PlayerPrefs.SetInt("PeakMod_ChallengeDay", TodayKey());
                PlayerPrefs.Save();
            }
            catch (Exception ex)
            {
                RandomCustomRunPlugin.Logger.LogError("Ошибка в CustomOptionsWindowPatch.CountdownRoutine: " + ex);
            }

            if (label != null) label.text = ButtonText();
            IsCountingDown = false;
        }

        private static string ButtonText()
        {
            return LocalizedText.CURRENT_LANGUAGE == LocalizedText.Language.RUSSIAN ? "СЛУЧАЙНЫЙ ЗАБЕГ" : "RANDOM RUN";
        }

        // UTC date key in yyyymmdd form, built as AchievementManagerChallengePatch builds it.
        private static int TodayKey()
        {
            DateTime utcNow = DateTime.UtcNow;
            return utcNow.Year * 10000 + utcNow.Month * 100 + utcNow.Day;
        }
    }
}
