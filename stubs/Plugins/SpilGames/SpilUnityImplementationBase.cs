// Stand-in for the SpilGames SDK object (SpilGames.Unity.Base.Implementations, the publisher's
// SDK and server; not rebuilt here). No call leaves this machine:
// - the private game state (the cloud save) is a local file under Application.persistentDataPath;
// - remote game data and config answer none, so the game's local TemplateConfig stands;
// - tracking and custom events are recorded in Events and logged;
// - the user id is a fixed local one;
// - push rewards (OnReward) come only from SimulatePushReward, a host's or a test's own call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Helpers.GameData;
using UnityEngine;

namespace SpilGames.Unity.Base.Implementations
{
    public class SpilUnityImplementationBase
    {
        public const string LocalUserId = "local-spil-user";
        public const string PrivateGameStateFile = "SpilPrivateGameState.json";

        public delegate void RewardEvent(PushNotificationRewardResponse aRewardResponse);
        public delegate void GameStateErrorEvent(SpilErrorMessage aErrorMessage);

        public event RewardEvent OnReward;
        public event GameStateErrorEvent OnGameStateError;

        /// <summary>One tracked or custom event, as it would have been sent.</summary>
        public sealed class SpilEvent
        {
            public string Name;
            public Dictionary<string, object> Data;
        }

        /// <summary>Every event sent since start, in order (a test may clear it).</summary>
        public readonly List<SpilEvent> Events = new List<SpilEvent>();

        // Game state and user

        static string PrivateGameStatePath
        {
            get { return Path.Combine(Application.persistentDataPath, PrivateGameStateFile); }
        }

        /// <summary>The saved private game state, or null when there is none.</summary>
        public string GetPrivateGameState()
        {
            return File.Exists(PrivateGameStatePath) ? File.ReadAllText(PrivateGameStatePath) : null;
        }

        public void SetPrivateGameState(string aPrivateData)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PrivateGameStatePath, aPrivateData ?? string.Empty);
            Debug.Log("[Spil] SetPrivateGameState: " + (aPrivateData ?? string.Empty).Length + " characters");
        }

        public string GetSpilUserId()
        {
            return LocalUserId;
        }

        public void SetUserId(string aProviderId, string aUserId)
        {
            Record("setUserId", "providerId", aProviderId, "userId", aUserId);
        }

        // Remote game data and config: none here.

        public string GetSpilGameDataFromSdk()
        {
            return null;
        }

        public string GetConfigAll()
        {
            return null;
        }

        // Events

        public void SendCustomEvent(string aEventName, Dictionary<string, object> aData = null)
        {
            Events.Add(new SpilEvent { Name = aEventName, Data = aData ?? new Dictionary<string, object>() });
            Debug.Log("[Spil] " + aEventName + Describe(aData));
        }

        public void TrackWalletInventoryEvent(string aReason, string aLocation, List<TrackingCurrency> aCurrencyList, List<TrackingItem> aItemsList, string aReasonDetails, string aTransactionId)
        {
            Record("updatePlayerData", "reason", aReason, "location", aLocation,
                   "currencies", aCurrencyList, "items", aItemsList,
                   "reasonDetails", aReasonDetails, "transactionId", aTransactionId);
        }

        public void TrackEquipEvent(string aEquippedItem, string aEquippedTo)
        {
            Record("equip", "equippedItem", aEquippedItem, "equippedTo", aEquippedTo);
        }

        public void TrackMilestoneAchievedEvent(string aName)
        {
            Record("milestoneAchieved", "name", aName);
        }

        public void TrackLevelUpEvent(string aLevel, string aObjectId, string aSkillId)
        {
            Record("levelUp", "level", aLevel, "objectId", aObjectId, "skillId", aSkillId);
        }

        public void TrackLevelCompleteEvent(string aLevelName, float aScore, int aStars, int aTurns, bool aCustomCreated)
        {
            Record("levelComplete", "level", aLevelName, "score", aScore, "stars", aStars, "turns", aTurns, "customCreated", aCustomCreated);
        }

        public void TrackLevelFailedEvent(string aLevelName, float aScore, int aStars, int aTurns, bool aCustomCreated)
        {
            Record("levelFailed", "level", aLevelName, "score", aScore, "stars", aStars, "turns", aTurns, "customCreated", aCustomCreated);
        }

        public void TrackLevelCreateEvent(string aLevelId, string aCreatorId)
        {
            Record("levelCreate", "levelId", aLevelId, "creatorId", aCreatorId);
        }

        public void TrackLevelDownloadEvent(string aLevelId, string aCreatorId, float aRating)
        {
            Record("levelDownload", "levelId", aLevelId, "creatorId", aCreatorId, "rating", aRating);
        }

        public void TrackUpgradeEvent(string aUpgradeId, string aLevel, string aReason, int aIteration)
        {
            Record("objectUpgrade", "upgradeId", aUpgradeId, "level", aLevel, "reason", aReason, "iteration", aIteration);
        }

        public void TrackIAPPurchasedEvent(string aSkuId, string aTransactionId, string aPurchaseToken)
        {
            Record("iapPurchased", "skuId", aSkuId, "transactionId", aTransactionId, "purchaseToken", aPurchaseToken);
        }

        public void TrackIAPFailedEvent(string aError, string aSkuId)
        {
            Record("iapFailed", "error", aError, "skuId", aSkuId);
        }

        // Push rewards

        /// <summary>A host's or a test's own call: delivers a push-notification reward as the server would.</summary>
        public void SimulatePushReward(PushNotificationRewardResponse aRewardResponse)
        {
            Debug.Log("[Spil] push reward received");
            OnReward?.Invoke(aRewardResponse);
        }

        void Record(string aEventName, params object[] aKeyValues)
        {
            Dictionary<string, object> lData = new Dictionary<string, object>();
            for (int i = 0; i + 1 < aKeyValues.Length; i += 2)
            {
                lData[(string)aKeyValues[i]] = aKeyValues[i + 1];
            }
            SendCustomEvent(aEventName, lData);
        }

        static string Describe(Dictionary<string, object> aData)
        {
            if (aData == null || aData.Count == 0)
            {
                return string.Empty;
            }
            return " {" + string.Join(", ", aData.Select(p => p.Key + "=" + Describe(p.Value))) + "}";
        }

        static string Describe(object aValue)
        {
            if (aValue is Dictionary<string, object> lDict)
            {
                return Describe(lDict).Trim();
            }
            if (aValue is System.Collections.IEnumerable lList && !(aValue is string))
            {
                return "[" + string.Join(", ", lList.Cast<object>().Select(Describe)) + "]";
            }
            if (aValue is TrackingCurrency || aValue is TrackingItem)
            {
                return JsonConvert.SerializeObject(aValue);
            }
            return aValue == null ? "null" : aValue.ToString();
        }
    }
}
