/*
 * Turns gameplay, shop, unlock, menu and resource actions into named events and sends them through
 * AnalyticsCenter. StartGame records the start time, mode and level in static fields that the next
 * EndGame reads, so the two must be called in that order. EndGame also keeps progression counters
 * per mode and retry counts per level. Init loads these from DataCache on the first EndGame, and
 * Save writes them back after each one. OpenMenu and CloseMenu pair up the same way through
 * startMenuTime.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public static class GameEvents
    {

        /// <summary>
        /// Cache key under which Save stores and Init reloads the retry, cleared-stage and attempt
        /// counters.
        /// </summary>
        private static string EVENTS_CACHEKEY = "EVENTS_CACHEKEY";

        private static string PLAY_SKIN = "play skin";
        private static string GAME_STARTED = "game started";
        private static string GAME_ENDED = "game ended";
        private static string GAME_ATTEMPT = "game attempt";
        private static string GAME_REACHED = "game reached";
        private static string GAME_RETRY = "game retry";
        private static string GAME_SCORE = "game score";
        private static string GAME_TIME = "game time";
        private static string GAME_TIME_NOADS = "game time no ads";

        /// <summary>
        /// These two names equal CommonEventName.EarnedResources and SpentResources, so
        /// GameAnalyticsProvider reports them as resource events instead of design events.
        /// </summary>
        private static string EARNED_RESOURCES = "EARNED_RESOURCES";
        private static string SPENT_RESOURCES = "SPENT_RESOURCES";

        /// <summary>
        /// Taken from Time.unscaledTime, so measured durations do not change with Time.timeScale.
        /// </summary>
        private static float timeGameStarted;
        private static float adsStarted;
        /// <summary>
        /// Subtracted from the game duration to give the "game time no ads" value.
        /// </summary>
        private static float adsDelta;

        /// <summary>
        /// Recorded by the latest StartGame; every EndGame event uses these instead of taking mode
        /// and level as arguments.
        /// </summary>
        private static int lastLevelStarted;
        private static string lastModeNameStarted;

        private static Dictionary<string, float> startMenuTime = new Dictionary<string, float>();
        /// <summary>
        /// These hold the highest level cleared per mode, the attempts per mode since that clear,
        /// and the retries per level, shared across modes. They stay null until Init runs inside
        /// EndGame.
        /// </summary>
        private static Dictionary<string, int> lastStageCleared;
        private static Dictionary<string, int> numberOfAttempt;
        private static Dictionary<int, int> numberOfRetry;

        /// <summary>
        /// The skin event is sent first, and only when a skin name is given. Cached counters are
        /// not loaded here.
        /// </summary>
        public static void StartGame(string modeName, int level = -1, string skinName = null)
        {
            timeGameStarted = Time.unscaledTime;
            lastLevelStarted = level;
            lastModeNameStarted = modeName;

            if (skinName != null)
            {
                AnalyticsCenter.SendEvent(PLAY_SKIN, 1f, new Dictionary<string, object>()
                {
                    {"name", skinName},
                });
            }
            var dictionary = new Dictionary<string, object>()
            {
                {"mode", modeName},
                {"level", level},
            };

            AnalyticsCenter.SendEvent(GAME_STARTED
                                      , dictionary);
        }

        /// <summary>
        /// Without an earlier StartGame the mode is null, and the first dictionary lookup throws
        /// ArgumentNullException.
        /// </summary>
        public static void EndGame(COMPLETION_STATUS status, float score, string deathItem, int completion = 1)
        {
            // Loads the cached counters on first use; later calls return at once because
            // numberOfRetry is already set.
            Init();

            var delta = Time.unscaledTime - timeGameStarted;

            // Trim removes '(' from both ends only, so "(Saw)" becomes "Saw)"; a null deathItem
            // throws NullReferenceException.
            deathItem = deathItem.Trim('(');

            var dictionary = new Dictionary<string, object>()
            {
                {"mode", lastModeNameStarted},
                {"score", score},
                {"status", status.ToString()},
                {"level", lastLevelStarted},
                {"deathItem", deathItem},
                {"completion", completion},
            };
            AnalyticsCenter.SendEvent(GAME_ENDED
                                              , dictionary);

            var paramScore = new Dictionary<string, object>() {
                {"mode", lastModeNameStarted},
                {"level", lastLevelStarted},
                {"score", score},
            };

            var paramLevel = new Dictionary<string, object>() {
                {"mode", lastModeNameStarted},
                {"level", lastLevelStarted},
            };

            AnalyticsCenter.SendEvent(GAME_SCORE,
                                      paramScore);

            // A mode seen for the first time starts at -1, so a level of 0 or more counts as new
            // progress.
            if (!lastStageCleared.ContainsKey(lastModeNameStarted))
                lastStageCleared[lastModeNameStarted] = -1;

            // Example for mode "classic" with nothing cleared: ending level 2 raises attempts to 1
            // and sends "game attempt" with value 1. If the status is COMPLETE it then sends "game
            // reached", sets cleared to 2 and resets attempts to 0. Ending level 2 or lower
            // afterwards takes the retry branch. A game started with the default level -1 never
            // passes this test, since -1 < -1 is false.
            if (lastStageCleared[lastModeNameStarted] < lastLevelStarted)
            {
                if (!numberOfAttempt.ContainsKey(lastModeNameStarted))
                    numberOfAttempt.Add(lastModeNameStarted, 0);

                numberOfAttempt[lastModeNameStarted]++;

                // Sent before the completion check, so a level cleared on the first try still
                // reports one attempt.
                AnalyticsCenter.SendEvent(GAME_ATTEMPT, (float)numberOfAttempt[lastModeNameStarted],
                                 paramLevel);

                if (status == COMPLETION_STATUS.COMPLETE)
                {
                    AnalyticsCenter.SendEvent(GAME_REACHED,
                                     paramLevel);

                    lastStageCleared[lastModeNameStarted] = lastLevelStarted;
                    numberOfAttempt[lastModeNameStarted] = 0;
                }
            }
            else
            {

                // The first retry of a level stores 1, and each later one adds 1, whatever the
                // mode.
                if (!numberOfRetry.ContainsKey(lastLevelStarted))
                    numberOfRetry.Add(lastLevelStarted, 1);
                else
                    numberOfRetry[lastLevelStarted]++;

                AnalyticsCenter.SendEvent(GAME_RETRY,
                                 paramLevel);
            }

            // Counters are saved after every game so they outlive the session. This call follows
            // Init, which has created all three dictionaries.
            Save();

            // Duration since the latest StartGame, in unscaled seconds.
            AnalyticsCenter.SendEvent(GAME_TIME, delta,
                                      paramLevel);

            AnalyticsCenter.SendEvent(GAME_TIME_NOADS, delta - adsDelta,
                paramLevel);
        }

        /// <summary>
        /// Total stars go out as a plain value event, and the stage's stars go out tagged with its
        /// level.
        /// </summary>
        public static void StarsCollected(int totalCount, int stageCount, int level = -1)
        {
            AnalyticsCenter.SendEvent("stars", (float)totalCount);

            AnalyticsCenter.SendEvent("stage stars", (float)stageCount,
                                      new Dictionary<string, object>() {
                                          {"level", level},
                                      });
        }

        /// <summary>
        /// amount is boxed as a float, the type GameAnalyticsProvider unboxes for resource events.
        /// </summary>
        public static void ResourcesEarned(string name, float amount, string itemType, string itemId)
        {
            var earnedValues = new Dictionary<string, object>
            {
                { "name", name },
                { "amount", amount },
                { "itemType", itemType },
                { "itemId", itemId }
            };
            AnalyticsCenter.SendEvent(EARNED_RESOURCES, earnedValues);
        }

        public static void ResourcesSpent(string name, float amount, string itemType, string itemId)
        {
            var spentValues = new Dictionary<string, object>
            {
                { "name", name },
                { "amount", amount },
                { "itemType", itemType },
                { "itemId", itemId }
            };
            AnalyticsCenter.SendEvent(SPENT_RESOURCES, spentValues);
        }

        /// <summary>
        /// Only stores the moment a revive rewarded ad starts; nothing is sent.
        /// </summary>
        public static void StartReviveRewarded()
        {
            adsStarted = Time.unscaledTime;
        }

        public static void TryBuy(string item)
        {
            AnalyticsCenter.SendEvent("try buy",
                                      new Dictionary<string, object>() {
                                          {"item", item}
                                      });
        }

        public static void Bought(string item)
        {
            AnalyticsCenter.SendEvent("buy",
                                      new Dictionary<string, object>() {
                                          {"item", item}
                                      });
        }

        public static void FailBuy(string item, string failReason)
        {
            AnalyticsCenter.SendEvent("error buy",
                                      new Dictionary<string, object>() {
                                          {"item", item},
                                          {"reason", failReason},
                                      });
        }

        public static void UnlockSkin(string skinName)
        {
            Unlock("skin", skinName);
        }

        /// <summary>
        /// UnlockSkin is this call with type "skin".
        /// </summary>
        public static void Unlock(string type, string name)
        {
            AnalyticsCenter.SendEvent("unlock",
                                      new Dictionary<string, object>() {
                                          {"type", type},
                                          {"name", name},
                                      });
        }

        /// <summary>
        /// The value is boxed as a float, the type that FacebookAnalytics and GameAnalyticsProvider
        /// cast "value" to.
        /// </summary>
        public static void AchievementUnlocked(string achievement, int value)
        {
            AnalyticsCenter.SendEvent("achievement unlocked",
                                      new Dictionary<string, object>() {
                                          {"name", achievement},
                                          {"value", (float)value},
                                      });
        }

        public static void OpenMenu(string menu)
        {
            AnalyticsCenter.SendEvent("menu open",
                                      new Dictionary<string, object>() {
                                          {"name", menu},
                                      });
            // Reopening a menu overwrites its start time, so CloseMenu measures from the latest
            // open.
            if (startMenuTime.ContainsKey(menu))
                startMenuTime[menu] = Time.unscaledTime;
            else
                startMenuTime.Add(menu, Time.unscaledTime);
        }

        public static void CloseMenu(string menu)
        {
            // Throws KeyNotFoundException for a menu never passed to OpenMenu. The entry stays
            // after closing, so a second close measures from the same open.
            var delta = Time.unscaledTime - startMenuTime[menu];
            AnalyticsCenter.SendEvent("menu time",
                                      new Dictionary<string, object>() {
                                          {"name", menu},
                                          {"time", delta},
                                      });
        }

        public static void Reachability(string name)
        {
            AnalyticsCenter.SendEvent("reachability",
                                      new Dictionary<string, object>() {
                                          {"name", name},
                                      });
        }

        /// <summary>
        /// Runs its body once, because the first run sets numberOfRetry.
        /// </summary>
        private static void Init()
        {
            if (numberOfRetry != null)
                return;

            numberOfRetry = new Dictionary<int, int>();
            numberOfAttempt = new Dictionary<string, int>();
            lastStageCleared = new Dictionary<string, int>();

            // With nothing cached the dictionaries stay empty, and every mode starts fresh.
            var gameEventData = DataCache.GetJSONObject(EVENTS_CACHEKEY);
            if (gameEventData == null)
                return;

            // Top-level keys that parse as integers are level numbers holding retry counts. The
            // two named nested objects do not parse and are skipped here.
            var keys = gameEventData.Keys;
            foreach (var key in keys)
            {
                int keyInt;
                if (!int.TryParse(key, out keyInt))
                    continue;

                numberOfRetry.Add(keyInt, gameEventData[key]);
            }

            // Both nested objects are read by the names that Save writes them under, with each
            // value taken as an int.
            var stagesCleared = gameEventData["lastStageCleared"].AsObject;
            foreach (var key in stagesCleared.Keys)
            {
                lastStageCleared[key] = stagesCleared[key];
            }
            var attempt = gameEventData["numberOfAttempt"].AsObject;
            foreach (var key in attempt.Keys)
            {
                numberOfAttempt[key] = attempt[key];
            }
        }

        private static void Save()
        {
            // Retries are written as top-level keys named by level number, such as "3", next to
            // the two nested maps; Init expects this layout.
            var jsonObj = new JSONObject();
            foreach (var retryEvent in numberOfRetry)
            {
                jsonObj.Add(retryEvent.Key.ToString(), retryEvent.Value);
            }

            jsonObj.Add("lastStageCleared", lastStageCleared.ConvertToJSON());
            jsonObj.Add("numberOfAttempt", numberOfAttempt.ConvertToJSON());
            DataCache.CacheJSONObject(EVENTS_CACHEKEY, jsonObj, -1);
        }
    }
}
