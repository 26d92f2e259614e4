/*
 * Builds the string ids used to look up store items and bundles from game values such as booster
 * types, level numbers and retry counts, and computes the currency bonus for leftover moves. The
 * level reward lookup asks LevelManager and EconomyManager, so both singletons must be ready
 * before it is called.
 */
using System;
using GameSparks.Api.Responses;
using EvtaTix.Constants;
using EvtaTix.Match.Core;

public static class GameStoreUtils
{
	public static string GetItemIdForBoosterType(BoosterType boosterType)
	{
		return boosterType.ToString();
	}

	public static string GetBundleIdForBoosterPack(BoosterType boosterType)
	{
		return boosterType.ToString() + "_BUNDLE";
	}

	public static string GetBundleIdForLevelReward(int levelId)
	{
		string bundlePrefix = "LEVEL_REWARD_BUNDLE";

		// Hard levels use their own prefix, so level 12 looks for "HARD_LEVEL_REWARD_BUNDLE_12"
		// instead of "LEVEL_REWARD_BUNDLE_12".
		if (LevelManager.Instance.IsHardLevel(levelId))
		{
			bundlePrefix = "HARD_LEVEL_REWARD_BUNDLE";
		}

		string individualLevelBundleId = bundlePrefix + "_" + levelId.ToString();
		
		// When no bundle exists for this exact level, the shared prefix bundle is returned
		// instead.
		if (EconomyManager.Instance.BundleExists(individualLevelBundleId))
		{
			return individualLevelBundleId;
		}

		return bundlePrefix;
	}

	public static string GetBundleIdForLeagueLevelReward(int levelId)
	{
		return "LEAGUE_LEVEL_REWARD_BUNDLE";
	}

	public static bool DoesLevelHaveProgressionBundle(int lvlNum)
	{
		if (EconomyManager.Instance.BundleExists(GetProgressionBundleString(lvlNum)))
		{
			return true;
		}

		return false;
	}

	public static string GetProgressionBundleString(int lvlNum)
	{
		string bundleString = Constants.ProgressionBundlePrefix + lvlNum;
		return bundleString;
	}

	public static int GetLevelSuccessCurrencyBonus(int remainingMoves)
	{
		// The 1.0 factor forces floating division so Ceiling rounds up. With 7 moves and a divisor
		// of 3, 7/3 is 2.33, which gives 3; zero moves gives 0.
		return (int)Math.Ceiling((1.0 * remainingMoves) / Constants.MoveRemainingPerBonusCurrency);
	}

	public static string GetBundleIdForMovesPack(int retryNumber)
	{
		// Retries above 5 are capped, so retry 8 maps to "FIVE_MOVES_5".
		if (retryNumber > 5)
		{
			retryNumber = 5;
		}

		return "FIVE_MOVES_" + retryNumber.ToString();
	}
}
