/*
 * Tracks which features are switched off, using a server list parsed from feature names and an
 * experiment list set in code. A feature counts as disabled if either list holds it. DAILY_SPIN
 * and SUBSCRIPTIONS go on the experiment list at construction, and again after each application
 * restart, which first clears both lists.
 */
using EvtaTix;
using EvtaTix.Utilities;
using System;
using System.Collections.Generic;


public class FeatureGates
{
    public enum FeatureType
    {
        LOCALIZATION,
        PORTRAIT_MODE,
        LOSS_PREVENTION,
        GOOD_BAD_PLAYER,
        EVENTS,
        DAILY_SPIN,
        SUBSCRIPTIONS,
    }

    private List<FeatureType> _serverDisabledFeatures = new List<FeatureType>();
    private List<FeatureType> _experimentDisabledFeatures = new List<FeatureType>();

    public FeatureGates()
    {
        Events.Instance.AddListener<ApplicationRestartEvent>(HandleAppRestart);
        SetHardcodedDisabledFeatures();
    }

    private void SetHardcodedDisabledFeatures()
    {
        SetFeatureDisabledByExperiment(FeatureType.DAILY_SPIN);
        SetFeatureDisabledByExperiment(FeatureType.SUBSCRIPTIONS);
    }

    /// <summary>
    /// Also drops the built-in experiment entries, which come back only on the next application
    /// restart.
    /// </summary>
    public void Clear()
    {
        _serverDisabledFeatures.Clear();
        _experimentDisabledFeatures.Clear();
    }

    private void HandleAppRestart(ApplicationRestartEvent evt)
    {
        Clear();
        SetHardcodedDisabledFeatures();
    }

    public bool IsFeatureDisabled(FeatureType feature)
    {
        return IsFeatureDisabledByServer(feature)
            || IsFeatureDisabledByExperiment(feature);
    }

    private bool IsFeatureDisabledByServer(FeatureType feature)
    {
        return _serverDisabledFeatures.Contains(feature);
    }

    private bool IsFeatureDisabledByExperiment(FeatureType feature)
    {
        return _experimentDisabledFeatures.Contains(feature);
    }

    public void SetFeatureDisabledByExperiment(FeatureType feature)
    {
        if (_experimentDisabledFeatures.Contains(feature) == false)
        {
            _experimentDisabledFeatures.Add(feature);
        }
    }

    public void ParseServerDisabledFeatures(List<string> disabledFeatures)
    {
        foreach (string feature in disabledFeatures)
        {
            try
            {
                // Enum.Parse needs the exact member name with matching case, so "daily_spin"
                // fails. Names that fail are logged and skipped.
                FeatureType type = (FeatureType)Enum.Parse(typeof(FeatureType), feature);
                // Entries add to any from earlier calls without de-duplication, which Contains
                // tolerates.
                _serverDisabledFeatures.Add(type);
            }
            catch (Exception e)
            {
                DebugLog.LogWarning("Failed to parse Feature Gate: " + feature + " - " + e.Message);
            }
        }
    }
}
