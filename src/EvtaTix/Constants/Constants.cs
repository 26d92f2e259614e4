/*
 * Holds the game's shared tuning values and string keys in one static class. They include client
 * version numbers, mail and life limits, piece movement and board settings, and timings for match
 * effects and animations. It also holds currency and item identifiers, layer and tag names, effect
 * and animation names, text placeholder tokens and storage paths. Most members are static readonly
 * and are read at run time; a few are const and get copied into the calling code when it is
 * compiled. No logic runs here beyond the field initializers, which run once when the class is
 * first used.
 */
using System;

namespace EvtaTix.Constants
{
    public static class Constants
    {
        /// <summary>
        /// Being static readonly, a changed value reaches callers without recompiling them, unlike
        /// the const fields below.
        /// </summary>
        public static readonly int CLIENT_MAJOR_VERSION = 1;
        public static readonly int CLIENT_MINOR_VERSION = 3;

        /// <summary>
        /// These three are const, so their values are copied into each call site at compile time.
        /// Code in another assembly keeps the old value until it is rebuilt, though const values
        /// can be used in switch labels and attribute arguments.
        /// </summary>
        public const int MaxMail = 50;
        public const int MailGroupCount = 4;
        /// <summary>
        /// A plain int with no unit in its type, unlike LifeRefillInterval, which is a TimeSpan.
        /// Comparing the two needs the unit that callers assume for this one.
        /// </summary>
        public const int LifeRequestCooldownTime = 86400;

        /// <summary>
        /// Not linked to LifeRefillInterval or MaxMinutesForUnlimitedLivesDisplay; nothing in this
        /// class ties these values together.
        /// </summary>
        public static readonly int MAX_LIVES = 5;

        public static readonly int TotalColor = 6;
        public static readonly float FallAcceleration = 100;
        public static readonly float VelocityLimit = 80;
        public static readonly float PieceInitialVelocity = 5;
        public static readonly int BoardShuffleFailureCount = 10;
        /// <summary>
        /// A float, while SlotWidth below is an int. Any fractional slot size therefore cannot be
        /// expressed through SlotWidth.
        /// </summary>
        public static readonly float SpawnPositionOffset = 1.5f;
        public static readonly int ForceSoftResetAfterInactiveHours = 7;
        /// <summary>
        /// The (hours, minutes, seconds) constructor, so this is 30 minutes.
        /// </summary>
        public static readonly TimeSpan LifeRefillInterval = new TimeSpan(0, 30, 0);
        /// <summary>
        /// Also the (hours, minutes, seconds) constructor: 24 hours.
        /// </summary>
        public static readonly TimeSpan DailyLocalNotificationInterval = new TimeSpan(24, 0, 0);
        /// <summary>
        /// The four-argument constructor takes days first, so this is 7 days.
        /// </summary>
        public static readonly TimeSpan WeeklyLocalNotificationInterval = new TimeSpan(7, 0, 0, 0);
        /// <summary>
        /// The Unix epoch with DateTimeKind.Unspecified. DateTime comparison and subtraction ignore
        /// Kind, so the other value must already be in the intended time frame.
        /// </summary>
        public static readonly DateTime Epoch = new DateTime(1970, 1, 1);
        /// <summary>
        /// A whole number of minutes: 120 is 2 hours, and nothing finer than a minute can be set.
        /// </summary>
        public static readonly int MaxMinutesForUnlimitedLivesDisplay = 120;
        public static readonly int SlotWidth = 1;

        /// <summary>
        /// Placeholder tokens are literal text, braces included. Go by each value rather than the
        /// field name: PLAYER_NAME_TOKEN holds {USER_NAME} and FRIEND_NAME_TOKEN holds
        /// {PLAYER_NAME}.
        /// </summary>
        public static readonly string TIME_NUM_DAYS_TOKEN = "{NUMBER_DAYS}";
        public static readonly string TIME_NUM_HOURS_TOKEN = "{NUMBER_HOURS}";
        public static readonly string TIME_NUM_MINUTES_TOKEN = "{NUMBER_MINUTES}";
        public static readonly string TIME_NUM_SECONDS_TOKEN = "{NUMBER_SECONDS}";
        public static readonly string PLAYER_NAME_TOKEN = "{USER_NAME}";
        public static readonly string FRIEND_NAME_TOKEN = "{PLAYER_NAME}";
        public static readonly string COUNT_TOKEN = "{COUNT}";
        /// <summary>
        /// Uses square brackets rather than braces, so a search for brace-style tokens does not
        /// find this one.
        /// </summary>
        public static readonly string USER_ID_TOKEN = "[user_id]";

        /// <summary>
        /// Has the same value as MaxPrelevelBoosterCount further down, but the two are separate
        /// fields, and changing one leaves the other unchanged.
        /// </summary>
        public static readonly int PRELEVEL_BOOSTERS_MAX_COUNT = 3;

        /// <summary>
        /// A const string, so this dotted name is copied into callers at compile time.
        /// </summary>
        public const string PlayMakerStartupAction = "Redemption.Startup";

        /// <summary>
        /// Computed from Application.persistentDataPath when the class is initialized, so the first
        /// use of any Constants member makes this Unity call. Unity's API expects to be called from
        /// the main thread.
        /// </summary>
        public static readonly string AssetCachePath = UnityEngine.Application.persistentDataPath + "/Downloads/";
        public static readonly string PlayerDataPath = UnityEngine.Application.persistentDataPath + "/Player/";
        /// <summary>
        /// Unlike the two paths above, this one has no trailing slash. A file name appended
        /// directly is joined with no separator.
        /// </summary>
        public static readonly string EconomyCachePath = UnityEngine.Application.persistentDataPath + "/StoreData";

        /// <summary>
        /// Keys for named data entries. The GS_ prefix is only in the field names, not in the
        /// string values.
        /// </summary>
        public static readonly string GS_DATA_VERSION = "currentDataVersion";
        public static readonly string GS_ASSET_VERSION = "currentAssetVersion";
        public static readonly string GS_MANIFEST = "manifest";
        public static readonly string GS_GAME_VARIABLES = "variables";
        public static readonly string GS_FTUE_DATA = "ftue";
        /// <summary>
        /// Ends in an underscore so that appending a suffix forms a whole key; for example,
        /// appending MATCH gives GAME_MODE_MATCH.
        /// </summary>
        public static readonly string GAME_MODE_KEY_PREFIX = "GAME_MODE_";

        /// <summary>
        /// Durations, delays and intervals used for piece and effect timing. Related values are
        /// independent fields, and nothing here keeps them in order.
        /// </summary>
        public static readonly float MoveDuration = 1f;
        public static readonly float PieceShufflePeriodOut = 1.5f;
        public static readonly float PieceM5x2IntroTweenDuration = 2f;
        public static readonly float PieceM5x2Duration = 6.5f;
        /// <summary>
        /// 5.2 is shorter than PieceM5x2Duration (6.5), leaving 1.3 after this delay, and longer
        /// than the 2 of the intro tween.
        /// </summary>
        public static readonly float PieceM5x2ExplodeDelay = 5.2f;
        public static readonly float BoardSettleWaitingDuration = 0.15f;
        public static readonly float HintingWaitDuration = 10f;
        public static readonly float BonusTrailMoveSpeed = 20;
        public static readonly float BonusComboSecondEffectDelay = 0.4f;
        public static readonly float AOE3ExplosionDuration = 0.5f;
        public static readonly float PostLevelTransformInterval = 0.15f;
        public static readonly float PostLevelTrailDuration = 0.8f;
        public static readonly float BeamSpeed = 4;
        public static readonly float M5TrailSpeed = 5;
        public static readonly float M6TrailSpeed = 4;
        public static readonly float MatchFiveBeamLaunchInterval = 0.07f;
        /// <summary>
        /// Less than a third of the Match Five interval (0.02 against 0.07).
        /// </summary>
        public static readonly float MatchSixBeamLaunchInterval = 0.02f;
        public static readonly float IdolExplosionWait = 0.6f;
        public static readonly float IdolExplosionDuration = 0.5f;
        public static readonly float MatchFiveTrailLaunchDelay = 0.5f;
        public static readonly float MatchSixTrailLaunchDelay = 0.85f;
        public static readonly float MatchSixTrailLaunchInterval = 0.2f;
        public static readonly float BonusCreationTweenOutDuration = 0.1f;
        public static readonly float BonusCreationTweenInDuration = 0.15f;
        public static readonly float BonusTrailFreezeDuration = 0.4f;
        public static readonly float ComboEffectPieceBreakingDelay = 0.05f;
        public static readonly float ColorWheelExplosionDelay = 1f;
        public static readonly float SuitcaseOpenGlowDuration = 0.25f;
        public static readonly float PostActionWaitDuration = 0.5f;
        public static readonly float TwoByTwoCartOffDuration = 1f;
        public static readonly float LighthouseBurstMaxDelay = 0.8f;
        public static readonly float LighthouseBurstDuration = 0.5f;
        public static readonly float PrelevelBoosterTweenDuration = 1.2f;
        public static readonly float AOERippleDelayPerLayer = 0.08f;
        public static readonly float AOERippleAnimationDuration = 0.5f;
        public static readonly float BonusComboCenterEffectDuration = 1.15f;
        public static readonly float BonusComboTwoRocketsDuration = 1.15f;
        /// <summary>
        /// BonusComboTwoBombsExplosionDelay (2.8) is shorter than this 4.5, leaving 1.7 after it.
        /// </summary>
        public static readonly float BonusComboTwoBombsDuration = 4.5f;
        public static readonly float BonusComboTwoBombsExplosionDelay = 2.8f;
        public static readonly float BonusComboRocketBombDuration = 1.25f;
        public static readonly float Match3SlotLockDuration = 0.1f;
        public static readonly float LineBreakerEffectDuration = 4;



        /// <summary>
        /// Identifiers compared as exact strings. HardCurrencyId is a prefix of
        /// HardCurrencyRewardTokenId, so a prefix match on the first also matches the second.
        /// </summary>
        public static readonly string HardCurrencyId = "HARD_CURRENCY";
        public static readonly string HardCurrencyRewardTokenId = "HARD_CURRENCY_TOKEN";
        public static readonly string UnlimitedLivesItemId = "UNLIMITED_LIVES";
        public static readonly string EnergyItemId = "ENERGY";
        public static readonly string FreeContinueItemID = "FREE_CONTINUE";
        public static readonly string RefillLivesBundleId = "REFILL_LIVES_BUNDLE";
        public static readonly int MoveRemainingPerBonusCurrency = 1;
        /// <summary>
        /// Layer and tag names are matched by Unity as exact, case-sensitive strings, so these must
        /// match the names set up in the project.
        /// </summary>
        public static readonly string BoardRaycastLayerName = "Board";
        public static readonly string EffectsRaycastLayerName = "EffectsOverUI";
        public static readonly int VisibleBoardRowCount = 9;
        public static readonly int VisibleBoardColCount = 9;
        public static readonly int MaxPrelevelBoosterCount = 3;

        /// <summary>
        /// Several names below contain a $COLOR$, $SIDE$ or $DEGREE$ marker as literal text. They
        /// are templates until the caller replaces the marker.
        /// </summary>
        public static readonly string PieceBreakingEffectName = "Pfx_GB_Gem_Break_$COLOR$_01";
        public static readonly string ColorChangingPieceCollectEffectName = "Pfx_GB_Gem_Collect_$COLOR$_01";
        public static readonly string PieceCollectTrailName = "Pfx_GB_Gem_Trail_$COLOR$_01";
        public static readonly string GingerbreadCollectEffectName = "Collectible_Tween";
        public static readonly string GoalBumpAnimationName = "UI_Digit_Change";
        public static readonly string PieceSoftLandingAnimationName = "ANM_Gem_Landing_$SIDE$_01";
        public static readonly string Tier1BonusPieceCreationEffectName = "Pfx_GB_Bonus_Creation_01";
        public static readonly string Tier2BonusPieceCreationEffectName = "Pfx_GB_Bonus_Creation_02";
        public static readonly string BonusIntroAnimName = "Match_BonusPiece_Intro";
        public static readonly string SlotActivatedEffectName = "Pfx_GB_Slot_Activated_01";
        public static readonly string PieceTapReleaseAnimationName = "Select_On_Finger_Up";
        public static readonly string AOE3ExplosionEffectName = "Pfx_GB_AOE_3x3_Blue_01";
        public static readonly string PieceTransformationFlashName = "Pfx_GB_Transformation_Flash_01";
        public static readonly string PieceActivatedEffectName = "Pfx_GB_Piece_Activated_01";
        public static readonly string M6PieceHitActivationEffect = "Pfx_GB_M6_Piece_Activated_01";
        public static readonly string PieceActivatedAnimationName = "Activated";
        public static readonly string Match6PieceActivation = "BonusComboPiece_Gumball";
        public static readonly string ShuffleWindStormEffectName = "Pfx_GB_Shuffling_01";
        public static readonly string CageBurstName = "Pfx_GB_Blocker_Cage_01";
        public static readonly string PostLevelWinCountdownTrailName = "Pfx_GB_Level_Complete_Trails_01";
        public static readonly string CollectorBurstEffectName = "Pfx_GB_Collection_Burst_01";
        public static readonly string WaffleBurstName = "Pfx_GB_Blocker_Waffle_Break";
        public static readonly string WaffleLayerBurstName = "Pfx_GB_Blocker_Waffle_Layer_Break_01";
        public static readonly string OneLayeredMovableBreakEffect = "Pfx_GB_Blocker_BonBon_Break_01";
        public static readonly string MLayeredMoveableBreakName = "Pfx_GB_Blocker_Cookie_Burst_01";
        public static readonly string MLayeredMoveableLayerTwoBreakName = "Pfx_GB_Blocker_Cookie_TopFlip_01";
        public static readonly string ColorWheelGlowEffectName = "Pfx_GB_Blocker_Colorwheel_Glow_01";
        public static readonly string FiveColorWheelExplosionName = "Pfx_GB_Blocker_Colorwheel_5sd_Burst_01";
        public static readonly string SixColorWheelExplosionName = "Pfx_GB_Blocker_Colorwheel_6sd_Burst_01";
        public static readonly string TreasureChestGlowEffectName = "Pfx_GB_Blocker_Treasure_Glow_01";
        public static readonly string TreasureChestOpenBurst = "Pfx_GB_Blocker_Luggage_Open_01";
        public static readonly string TreasureChestOpenAnimName = "Luggage_Pop_01";
        public static readonly string TreasureChestFullyOpenAnimName = "Luggage_Pop_02";
        public static readonly string TreasureChestBreakEffectName = "Pfx_GB_Blocker_Treasure_Break_01";
        public static readonly string HoneyBreakEffectName = "Pfx_GB_Blocker_Honey_Break_01";
        public static readonly string GoalsBurstName = "Pfx_GB_Gem_Collect_$COLOR$_UI_01";
        public static readonly string BonusBurst = "Pfx_UI_HUD_Goals_Burst_Green_01";
        public static readonly string Match5BeamHitBurst = "Pfx_GB_M5_Gem_Activation_Burst_01";
        public static readonly string Match5EndExplosion = "Pfx_GB_M5_Shaker_Explosion_$COLOR$_01";
        public static readonly string Match5ShakerEffect = "Pfx_GB_M5_Shaker_ShakeBoom_$COLOR$_01";
        public static readonly string M6IdolTrailEffectName = "Pfx_GB_M6_Gumball_Trail_$COLOR$_01";
        public static readonly string Match6BeamHitBurst = "Pfx_GB_M6_Gem_Activation_Burst_01";
        public static readonly string Match6TransformationSplat = "Pfx_GB_M6_Gumball_Hit_$COLOR$_01";
        public static readonly string Match6End = "Pfx_GB_M6_Orb_Explosion_01";
        public static readonly string PortalInAnimName = "Portal_In_$SIDE$";
        public static readonly string PortalOutAnimName = "Portal_Out_$SIDE$";
        public static readonly string Match5x2Intro = "Sprinkle_Sprinkle_Combo";
        public static readonly string Match5x2End = "Pfx_GB_M5_M5_Idol_Explosion_01";
        public static readonly string Match5x2SlotCover = "Pfx_GB_M5_M5_Idol_Slot_Cover";
        public static readonly string Match5x6Intro = "Sprinkle_Gumball_01";
        /// <summary>
        /// A float placed among the name strings, next to the Match5x6Intro name.
        /// </summary>
        public static readonly float Match5x6Duration = 5.5f;
        public static readonly string Match6x2Intro = "Gumball_Gumball";
        public static readonly float Match6x2TotalDuration = 11f;
        public static readonly float Match6x2Anim1Length = 8.5f;
        public static readonly float Match6x2Anim2Length = 6f;
        /// <summary>
        /// Explosion1Delay (7.5) is within Match6x2Anim1Length (8.5), and Explosion2Delay (4.5) is
        /// within Match6x2Anim2Length (6); all four are below the 11 total.
        /// </summary>
        public static readonly float Match6x2Explosion1Delay = 7.5f;
        public static readonly float Match6x2Explosion2Delay = 4.5f;
        public static readonly string LightningBolt = "Pfx_M6_Lightning_Bolt";
        public static readonly string CollectSwoosh = "Pfx_GB_CollectSwoosh";
        public static readonly string WrapperBreakingName = "Pfx_GB_Blocker_Wrapper_Burst_01";
        public static readonly string ColorChangingAnimationName = "ANM_Blocker_Color_Changing_01";
        public static readonly string ColorChangingGlowName = "Pfx_GB_Blocker_Color_Changer_Glow_$COLOR$_01";
        public static readonly string M5IdolTrailEffectName = "Pfx_GB_M5_Idol_Trail_$COLOR$_01";
        public static readonly string M5PieceActivationEffect = "Pfx_GB_Gem_Internal_Sparkle_$COLOR$_01";
        public static readonly string ColorImmovableEffectName = "Pfx_GB_Blocker_Barrel_$COLOR$_01";
        public static readonly string BonusCreatorEffectName = "Pfx_GB_Blocker_Bonus_Creator_01";
        public static readonly string BonusCreatorInAnimationName = "ANM_Blocker_Bonus_Creator_In";
        public static readonly string BonusCreatorOutAnimationName = "ANM_Blocker_Bonus_Creator_Out";
        public static readonly string PrelevelBoosterReplacementBurst = "Pfx_GB_PreLevelBooster_Burst_01";
        public static readonly string AOEBigRippleAnimationName = "ANM_Gem_Movement_$DEGREE$d_01";
        public static readonly string AOESmallRippleAnimationName = "ANM_Gem_Movement_$DEGREE$d_02";
        public static readonly string AOEMinRippleAnimationName = "ANM_Gem_Movement_$DEGREE$d_03";
        public static readonly string TwoByTwoMatchedAnimation = "Blocker_TwoByTwo_Cart_Bump_01";
        public static readonly string TwoByTwoOffScreenEffect = "GB_Blocker_TwoByTwo_Cartoff";
        public static readonly string TwoByTwoBurstEffectName = "Pfx_GB_Blocker_TwoByTwo_Burst_01";
        public static readonly string TwoByTwoMatchedWithoutTweenAnimation = "GB_Blocker_TwoByTwo_Drop";
        public static readonly string LighthouseGlowEffect = "Pfx_GB_Blocker_Gingerbread_House_01";
        public static readonly string LighthouseBurstEffect = "Pfx_GB_Blocker_Gingerbread_House_Burst_01";
        public static readonly string DualColorBurst = "Pfx_GB_Blocker_2Color_Burst_01";
        public static readonly string BonusComboCenterEffect = "Bonus_Combo_anim";
        public static readonly string BonusComboBombBombEffect = "Bonus_Combo_Bomb_Bomb";
        public static readonly string ObjectCreatorGemPopAnimation = "ANM_Gem_TreasureChest_Gem_Pop";
        public static readonly string PieceShadowPrefabName = "PieceShadows";
        public static readonly string ObjectCreatorDestroyAnimation = "ANM_Blocker_Chest_Destroy_01";
        public static readonly string LineBreakerEffectName = "VFX_Controller_Rocket_02";
        public static readonly string BonusCreationBlockGlow = "Pfx_GB_Bonus_Block_Glow";
        public static readonly string SingleBreakerBoosterEffectName = "Booster_Single_Breaker";
        public static readonly string RowBreakerBoosterEffectName = "Booster_Row_Breaker";
        public static readonly string ColumnBreakerBoosterEffectName = "Booster_Column_Breaker";
        public static readonly string XBreakerBoosterEffectName = "Booster_X_Breaker";
        public static readonly string ColorBreakerEffectName = "Booster_Color_Breaker";
        public static readonly string FreeSwapBoosterSwapEndAnimName = "BoosterSwapEnd";
        public static readonly float FreeSwapBoosterAmplitudeMultiplier = 0.4f;
        public static readonly float FreeSwapBoosterMaxSwapAmplitude = 1f;
        /// <summary>
        /// The field name is used as it is spelled. As a static readonly int, it can only change by
        /// editing it here.
        /// </summary>
        public static readonly int MaxSimulanteousAudioSources = 96;
        /// <summary>
        /// Fade in and fade out are both 0.75, so a swap made by fading one track out and another
        /// in takes 1.5 if the fades run one after the other.
        /// </summary>
        public static readonly float MusicFadeInDuration = 0.75f;
        public static readonly float MusicFadeOutDuration = 0.75f;
        public static readonly float SoundFadeOutDuration = 0.5f;
        public static readonly float MOVES_COUNTDOWN_TRAILING_TIME = 0.25f;

        public static readonly string ScrimLayerName = "Scrim";
        public static readonly string GameObjectTagScrimAllowed = "ScrimAllowed";
        public static readonly string GameObjectTagScrimNotAllowed = "ScrimNotAllowed";
        public static readonly float BoosterToolTipDuration = 1f;
        public static readonly float RewardToolTipDuration = 1.5f;
        public static readonly float CoinRotationTargetAngle = 180f;

        public static readonly string WatchAdsMessage = "Msg_Watch_Video";
        public static readonly string ChestRewardToken = "CHEST_REWARD_TOKEN";
        /// <summary>
        /// Only the array reference is readonly. Its three ascending elements (25, 31, 43) can
        /// still be overwritten by any caller, and that change would be seen by every other user of
        /// this field.
        /// </summary>
        public static readonly int[] PreLevelBoosterUnlockLevels = { 25, 31, 43 };

        /// <summary>
        /// Both end in an underscore so an identifier can be appended, the same way as
        /// GAME_MODE_KEY_PREFIX.
        /// </summary>
        public static readonly string ProgressionBundlePrefix = "LEVEL_PROGRESSION_BUNDLE_";
        public static readonly string EndOfZoneSpriteId = "END_OF_ZONE_SPRITE_";
    }
}
