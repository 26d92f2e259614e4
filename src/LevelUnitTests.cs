/*
 * Validates a loaded level profile against a fixed set of rules and adds a readable message to the
 * shared Warnings list for each rule that fails. RunTests clears the list, runs every check and
 * returns true only if all of them pass. Afterwards the list holds the reasons for any failures.
 */
using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;
using System.Collections.Generic;

/// <summary>
/// Class that has some static tests for checking if the loaded level is considered valid.
/// </summary>
public class LevelUnitTests
{
    /// <summary>
    /// Static and shared across calls, so it reflects only the most recent RunTests run, and the
    /// next run clears it.
    /// </summary>
    public static List<string> Warnings = new List<string>();

    public static bool RunTests(LevelProfile level)
    {
        Warnings.Clear();

        // This is used for non-fatal tests. These also include
        // minor things that are fixable but might impact the player in a way we don't want.
        bool isSuccess = true;
        
        // &= does not short-circuit, so every check runs and adds its warning even after an
        // earlier check has failed.
        isSuccess &= VerfiyBoosters(level);
        isSuccess &= VerfiyPrelevelBoosters(level);
        isSuccess &= VerifyOverallDifficultyAssigned(level);
        isSuccess &= VerifyLossPreventionColors(level);
        isSuccess &= VerifyLossPreventionObjectives(level);

        return isSuccess;
    }

    private static bool VerfiyBoosters(LevelProfile level)
    {
        // At least five allowed boosters are required; a null list fails the same way as a short
        // one.
        if (level.AllowedBoosters == null || level.AllowedBoosters.Count < 5)
        {
            Warnings.Add("Boosters are not fully set in the level");
            return false;
        }

        return true;
    }

    private static bool VerfiyPrelevelBoosters(LevelProfile level)
    {
        if (level.PrelevelBoosters == null || level.PrelevelBoosters.Count < EvtaTix.Constants.Constants.MaxPrelevelBoosterCount)
        {
            Warnings.Add("Prelevel boosters are not fully set in the level");
            return false;
        }

        return true;
    }

    public static bool VerifyOverallDifficultyAssigned(LevelProfile level)
    {
        // Compares the stored int with the None member of the difficulty enum, so a level still
        // set to None fails.
        if (level.OverallDifficulty == (int)LevelDifficulty.ObjectiveDifficultyType.None)
        {
            Warnings.Add("Overall level difficulty not assigned");
            return false;
        }

        return true;
    }

    public static bool VerifyLossPreventionColors(LevelProfile level)
    {
        // Must have 4 colors defined in the array
        if (level.SingleLevelData == null)
        {
            Warnings.Add("Null level data found");
            return false;
        }
        
        if (level.SingleLevelData.LossPreventionColorWeights == null ||
            level.SingleLevelData.LossPreventionColorWeights.Length == 0)
        {
            Warnings.Add("Loss prevention color weights not set");
            return false;
        }

        // Counts the weights above zero. {2, 1, 0, 3, 0, 0} has three and fails, while four or
        // more positive entries pass at any array length.
        int numColorsDefined = 0;
        foreach (var weight in level.SingleLevelData.LossPreventionColorWeights)
        {
            if (weight > 0)
                numColorsDefined++;
        }

        if (numColorsDefined < 4)
        {
            Warnings.Add("Loss prevention colors has less than 4 color spawning");
            return false;
        }

        return true;
    }

    public static bool VerifyLossPreventionObjectives(LevelProfile level)
    {
        var levelData = level.SingleLevelData;
        if (levelData == null)
        {
            Warnings.Add("Level is null, something went horribly wrong");
            return false;
        }

        // For ClearBehindBoard, having no loss prevention objectives is a pass. If objectives
        // exist, a warning is added and control falls through to the shared check at the end,
        // which decides the result.
        if (levelData.GameType == GameMode.ClearBehindBoard)
        {
            // Clear behind shouldn't have objectives defined
            if (levelData.LossPreventionObjectives != null)
            {
                Warnings.Add("Clear behind shouldn't have loss prevention objectives");
            }
            else
            {
                return true;
            }
        }
        else if (levelData.GameType == GameMode.Collection)
        {
            // Collection levels need a loss prevention object with positive initial and max
            // counts; this branch does not check the per-key dictionary.
            if (levelData.LossPreventionObjectives == null)
            {
                Warnings.Add("Loss prevention objectives is null");
                return false;
            }

            if (levelData.LossPreventionObjectives.CollectibleInitalCount <= 0)
            {
                Warnings.Add("Loss prevention collectible initial count not set");
                return false;
            }

            if (levelData.LossPreventionObjectives.CollectibleMaxAllowedOnBoard <= 0)
            {
                Warnings.Add("Loss prevention collectible max allowed not set");
                return false;
            }

            // LP collectibles; cool

            return true;
        }

        // Loss prevention objectives should not be null
        if (levelData.LossPreventionObjectives == null ||
            levelData.LossPreventionObjectives.Objectives == null ||
            levelData.LossPreventionObjectives.Objectives.Count == 0)
        {
            // Reached by every other game mode, including None and Generic, and by
            // ClearBehindBoard when objectives are present.
            Warnings.Add("Loss prevention objectives not set");
            return false;
        }

        return true;
    }
}
