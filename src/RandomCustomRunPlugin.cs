/*
 * BepInEx entry point: on Awake it applies every Harmony patch in the assembly and keeps the
 * plugin object alive across scene loads. It also holds the challenge flag that the patches read.
 * The getter returns true if the local field, a Photon room property or a lobby data entry says
 * so, and the setter stores the value locally and publishes it when this client is host.
 * RandomizeSettings rolls new RunSettings values, saves them and refreshes an options window.
 */
using Photon.Pun;
using Photon.Realtime;
using Peak.Network.NetCode;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;
using Zorro.Core;

namespace PeakRandomCustomRunMod
{
    // ==========================================
    // ОСНОВНОЙ КЛАСС ПЛАГИНА
    // ==========================================
    [BepInPlugin(MOD_GUID, MOD_NAME, MOD_VERSION)]
    public class RandomCustomRunPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony instance ID in Awake.
        /// </summary>
        public const string MOD_GUID = "peak.dailyexpeditions";
        public const string MOD_NAME = "PEAK: Daily Expeditions";
        public const string MOD_VERSION = "1.0.0";

        /// <summary>
        /// Hides the base instance Logger so static patch classes can log through the plugin.
        /// </summary>
        internal static new ManualLogSource Logger;
        internal static RandomCustomRunPlugin Instance;
        private Harmony _harmony;

        private static bool _isChallengeRunActive = false;
        /// <summary>
        /// Setting false locally does not make the getter false while the room or lobby still
        /// carries a true flag.
        /// </summary>
        public static bool IsChallengeRunActive
        {
            get
            {
                if (_isChallengeRunActive) return true;

                // Проверяем флаг, выставленный хостом в комнате Photon или в данных лобби
                try
                {
                    // The room flag counts when it is bool true, int 1 or the string "1"; any
                    // other value or type falls through to the lobby check.
                    if (PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.CustomProperties != null && PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey("PeakMod_Challenge"))
                    {
                        object roomFlag = PhotonNetwork.CurrentRoom.CustomProperties["PeakMod_Challenge"];
                        if (roomFlag is bool && (bool)roomFlag) return true;
                        if (roomFlag is int && (int)roomFlag == 1) return true;
                        if (roomFlag is string && (string)roomFlag == "1") return true;
                    }

                    string lobbyFlag;
                    if (Matchmaking.TryGetLobbyData(Matchmaking.LobbyId, "PeakMod_Challenge", out lobbyFlag) && lobbyFlag == "1")
                    {
                        return true;
                    }
                }
                catch { }
                // Also the result when either lookup throws.
                return false;
            }
            set
            {
                _isChallengeRunActive = value;

                // Хост передает флаг остальным игрокам через комнату Photon и данные лобби
                try
                {
                    // Only the master client writes the room property, and only the host writes
                    // lobby data. On other clients the setter changes just the local field.
                    if (PhotonNetwork.IsMasterClient && PhotonNetwork.CurrentRoom != null)
                    {
                        ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
                        props["PeakMod_Challenge"] = value;
                        PhotonNetwork.CurrentRoom.SetCustomProperties(props, null, null);
                    }
                    if (Session.IsHost)
                    {
                        Matchmaking.TrySetLobbyData("PeakMod_Challenge", value ? "1" : "0");
                    }
                }
                catch { }
            }
        }

        private void Awake()
        {
            Instance = this;
            Logger = base.Logger;
            // Together with HideAndDontSave, this keeps the plugin object out of scene unloads and
            // scene saving.
            DontDestroyOnLoad(gameObject);
            gameObject.hideFlags = HideFlags.HideAndDontSave;

            try
            {
                _harmony = new Harmony(MOD_GUID);
                _harmony.PatchAll();
            }
            catch (Exception ex)
            {
                Logger.LogError($"Ошибка Harmony: {ex}");
            }
        }

        // Утилита для внешнего доступа к рандомизации настроек
        public static void RandomizeSettings(CustomOptionsWindow window)
        {
            try
            {
                // An unseeded Random, so each call produces a different set of values.
                System.Random rand = new System.Random();
                // Перебираем все настройки из RunSettings и устанавливаем случайные значения
                if (RunSettings.alphabetizedIndices != null)
                {
                    foreach (string s in RunSettings.alphabetizedIndices)
                    {
                        // These settings are not randomized: each is forced to 0, provided its
                        // name parses as a SETTINGTYPE.
                        if (s == "MiniRun" || s == "MiniRunBiome" || s == "GameMode" || s == "GrappleMode" || s == "ChaosItems" || s == "HelpingHand" || s == "TimeScale")
                        {
                            if (Enum.TryParse(s, out RunSettings.SETTINGTYPE type))
                            {
                                RunSettings.SetValue(type, 0);
                            }
                        }
                        else if (s.StartsWith("Item_"))
                        {
                            string itemName = s.Substring("Item_".Length);
                            // Next has an exclusive upper bound, so each item is set to 0 or 1.
                            int val = rand.Next(0, 2);
                            RunSettings.SetItemValue(itemName, val);
                        }
                        else
                        {
                            if (Enum.TryParse(s, out RunSettings.SETTINGTYPE type))
                            {
                                int maxVal = RunSettings.GetMaxValue(type);
                                if (maxVal > 0)
                                {
                                    // Picks uniformly from 0 to maxVal inclusive. For example, a
                                    // max of 3 calls Next(0, 4), giving 0 to 3. Settings with a
                                    // max of 0, or whose names do not parse, keep their values.
                                    int val = rand.Next(0, maxVal + 1);
                                    RunSettings.SetValue(type, val);
                                }
                            }
                        }
                    }
                }

                // Сохраняем сгенерированные настройки на диск
                RunSettings.SaveToDisk();

                // Сброс всех кастомных UI-элементов окна
                if (window != null)
                {
                    // Passing true includes inactive options, so hidden submenus are refreshed as
                    // well.
                    CustomOptionBase[] options = window.GetComponentsInChildren<CustomOptionBase>(true);
                    for (int i = 0; i < options.Length; i++)
                    {
                        if (options[i] != null) options[i].RestoreDefault();
                    }

                    // Скрываем/показываем подменю Mini Run
                    if (window.miniRunOptions != null)
                    {
                        // The mini-run submenu shows only when MiniRun differs from its default.
                        // MiniRun was just set to 0, so the submenu is visible only if the default
                        // is not 0.
                        window.miniRunOptions.SetActive(RunSettings.GetValue(RunSettings.SETTINGTYPE.MiniRun, true) != RunSettings.GetDefaultValue(RunSettings.SETTINGTYPE.MiniRun));
                    }
                }
            }
            catch (Exception ex)
            {
                if (Logger != null) Logger.LogError("Ошибка рандомизации: " + ex);
            }
        }


    }
}
