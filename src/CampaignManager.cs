/*
 * Asks the DeltaDNA engagement service for a campaign at a decision point and applies the reply.
 * ReachDecisionPoint can first apply cached parameters, skips the request when offline, and on a
 * valid reply queues any image message through ParseImageMessage, applies the "parameters"
 * dictionary through ParseGameParameters and, when persistent, stores those parameters under a key
 * built from the decision point name. ParseGameParameters turns known keys into feature gating, a
 * subscription product id, a queued rate-game popup, and experiment assignments per level, per
 * region and per game.
 */
using System;
using System.Collections.Generic;
using DeltaDNA;
using Newtonsoft.Json;
using EvtaTix;
using EvtaTix.LocalDataCache;
using EvtaTix.Match;
using EvtaTix.Utilities;
using UnityEngine;
using Utilities;
using DebugLog = EvtaTix.Utilities.DebugLog;

public class CampaignManager : SingletonObject<CampaignManager>
{
    public static bool VerboseLog = false;

    /// <summary>
    /// With persistent set, parameters cached from an earlier reply apply right away, and this
    /// reply's parameters replace that cache for the next call.
    /// </summary>
    public void ReachDecisionPoint(DecisionPoint decisionPoint, Params parameters, Action onComplete = null,
        bool persistent = false)
    {
        if (persistent)
        {
            // Runs before the offline check, so cached parameters still apply when no request is
            // sent.
            LoadCampaignParamsFromCache(decisionPoint);
        }
        
        //here complete the event before the delta responds because if not we might lock up the game!
        if (SingletonGameObject<GameManager>.Instance.IsOffline || Application.internetReachability == NetworkReachability.NotReachable)
        {
            onComplete.SafeInvoke();
            return;
        }

        // Both the success delegate and the exception delegate end by invoking onComplete, so the
        // caller is notified whatever the outcome.
        Singleton<DDNA>.Instance.RequestEngagement(new Engagement(decisionPoint.ToString(), parameters),
            delegate(Engagement engagement)
            {
                DebugLogIfVerbose($"result: {engagement.Raw}");

                // An error, or a reply for a different decision point, is only logged; nothing is
                // parsed or cached, but onComplete still runs below.
                if (!string.IsNullOrEmpty(engagement.Error))
                {
                    DebugLog.LogError($"[CampaignManager]: Engagement error - {engagement.Error}");
                }
                else if (engagement.DecisionPoint != decisionPoint.ToString())
                {
                    DebugLog.LogError(
                        $"[CampaignManager]: Mismatch decision point - Server return {engagement.DecisionPoint}, requested {decisionPoint.ToString()}");
                }
                else
                {
                    ImageMessage imageMessage = ImageMessage.Create(engagement);

                    // Starts empty so that a reply without "parameters" still saves an empty
                    // dictionary when persistent. That replaces older cached values, and
                    // ParseGameParameters returns at once on it the next time.
                    var gameParameters = new Dictionary<string, object>();

                    //only execute the below if there are any image messages to show!
                    if (imageMessage != null)
                    {
                        ParseImageMessage(imageMessage);
                    }

                    if (engagement.JSON.ContainsKey("parameters"))
                    {
                        gameParameters = engagement.JSON["parameters"] as Dictionary<string, object>;
                        ParseGameParameters(gameParameters);
                    }

                    if (persistent)
                    {
                        SaveCampaignParamsInCache(gameParameters, decisionPoint);
                    }
                }

                onComplete.SafeInvoke();
            },
            delegate(Exception exception)
            {
                DebugLog.LogError($"[CampaignManager]: Engagement request exception - {exception}");
                onComplete.SafeInvoke();
            });
    }

    private void DebugLogIfVerbose(string log)
    {
        if (VerboseLog)
        {
        }
    }

    /// <summary>
    /// Each recognised key is handled on its own and unknown keys are ignored; an empty dictionary
    /// returns at once without clearing any experiment data.
    /// </summary>
    public void ParseGameParameters(Dictionary<string, object> parameters)
    {
        if (parameters.Count == 0)
        {
            return;
        }

        if (parameters.ContainsKey("store_subscription_product"))
        {
            string productId = (string) parameters["store_subscription_product"];

            //this is always going to come through as empty, just use it as our "disabled" check for now!
            if (string.IsNullOrEmpty(productId) || productId == "disabled")
            {
                // An empty value or "disabled" turns subscriptions off through the feature gate
                // instead of setting a product.
                SingletonGameObject<GameManager>.Instance.FeatureGates.SetFeatureDisabledByExperiment(
                    FeatureGates.FeatureType.SUBSCRIPTIONS);
            }
            else
            {
                // Example: productId "monthly" makes the available product the app bundle id
                // followed by ".monthly".
                SingletonGameObject<GameManager>.Instance.SubscriptionsManager.AvailableSubscriptionProduct =
                    GameManager.GetAppBundleId() + "." + productId;
            }
        }

        if (parameters.ContainsKey("landscape_only"))
        {
            // The flag is only logged when true; no setting is changed here.
            bool landscapeOnly = (bool) parameters["landscape_only"];
            if (landscapeOnly)
            {
                DebugLogIfVerbose("Landscape only parameter received");
            }
        }

        if (parameters.ContainsKey("show_rate_game_popup"))
        {
            // The key's presence alone queues the popup, whatever its value. Execution is forced
            // only when the map scene is current, and because exclusive is false, repeated replies
            // can queue more than one popup.
            SingletonGameObject<GameManager>.Instance.Commands.AddCommand(new OpenRateOurGameCommand(),
                SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.MapScene, false);
        }

        if (parameters.ContainsKey("data_experiment"))
        {
            // {levels: {"1": "red", "2": "blue"}, regions: {"1": "1_pizza", "2": "1_sweets"}}
            var experimentFormat = new
                                        {
                                            levels = new Dictionary<string, string>(),
                                            regions = new Dictionary<string, string>(),
                                            gameData = new Dictionary<string, string>()
            };

            string jsonParams = parameters["data_experiment"].ToString();
            var data = JsonConvert.DeserializeAnonymousType(jsonParams, experimentFormat);
            
            // All three managers are cleared before any assignment, so an experiment missing from
            // this reply no longer applies.
            SingletonGameObject<GameManager>.Instance.RegionDataManager.ClearExperimentData();
            SingletonGameObject<GameManager>.Instance.LevelDataManager.ClearExperimentData();
            SingletonObject<GameDataManager>.Instance.ClearExperiments();
            
            if (data.levels != null)
            {
                foreach (KeyValuePair<string, string> pair in data.levels)
                {
                    // Keys are level numbers written as text, and int.Parse throws on a
                    // non-numeric key. In the sample above, "1": "red" gives level 1 the
                    // experiment "red".
                    int level = int.Parse(pair.Key);
                    SingletonGameObject<GameManager>.Instance.LevelDataManager.SetExperiment(level, pair.Value);
                }
            }

            if (data.regions != null)
            {
                foreach (KeyValuePair<string, string> pair in data.regions)
                {
                    // Same scheme for regions: "2": "1_sweets" gives region 2 the experiment
                    // "1_sweets".
                    int region = int.Parse(pair.Key);
                    SingletonGameObject<GameManager>.Instance.RegionDataManager.SetExperiment(region, pair.Value);
                }
            }

            if (data.gameData != null)
            {
                foreach (KeyValuePair<string, string> pair in data.gameData)
                {
                    // Game keys are used as text, unchanged.
                    var game = pair.Key;
                    SingletonObject<GameDataManager>.Instance.SetExperiment(game, pair.Value);
                }
            }
        }
    }

    public void ParseImageMessage(ImageMessage message)
    {
        if (message == null)
        {
            return;
        }

        // The CRM command is forced to run only once startup is complete and the map scene is
        // current; otherwise it waits in the queue until its turn.
        SingletonGameObject<GameManager>.Instance.Commands.AddCommand(
            new ShowCRMCommand(message),
            SingletonGameObject<GameManager>.Instance.IsStartUpCompleted &&
            SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.MapScene);
    }

    private void SaveCampaignParamsInCache(Dictionary<string, object> parameters, DecisionPoint decisionPoint)
    {
        var serializedParams = JsonConvert.SerializeObject(parameters);
        // The key is the ExperimentParams key combined with the decision point name, so each
        // decision point keeps its own cache entry.
        PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.ExperimentParams + decisionPoint.ToString(),
            serializedParams);
    }

    private void LoadCampaignParamsFromCache(DecisionPoint decisionPoint)
    {   
        var stringValue = PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.ExperimentParams + decisionPoint.ToString());

        // Nothing is cached yet, so no parameters are applied.
        if (string.IsNullOrEmpty(stringValue))
        {
            return;
        }

        // Exceptions from corrupt cache text, and from ParseGameParameters itself, are logged here
        // instead of reaching ReachDecisionPoint.
        try
        {
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(stringValue);
            ParseGameParameters(parameters);
        }
        catch (Exception exception)
        {
            DebugLog.LogError("Failed to parse cached experiment params: " + exception.Message + " " + stringValue);
        }
    }
}
