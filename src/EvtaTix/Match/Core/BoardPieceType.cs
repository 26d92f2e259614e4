namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Order matters: Gem is 0 (the value an omitted type reads back as); the types up to Blocker
    /// are named by colour and CageBlocker by secondary colour; the bonus types come last, from
    /// the weakest to the strongest, so that ordering by type ranks a combo's pieces.
    /// </summary>
    public enum BoardPieceType
    {
        Gem,
        BasePiece,
        Normal,
        Blocker,
        CageBlocker,
        MultiLayeredBlocker,
        MLayeredBehindBoardBlocker,
        ColorWheel,
        ColorMatchable,
        ColorChangingBlocker,
        DualColorMovable,
        Collectible,
        TwoByTwoImmovable,
        FilmCanisterBlocker,
        LighthouseBlocker,
        Cage,
        ObjectCreator,
        Spreader,
        SpreaderBase,
        BonusCreator,
        Booster,
        BonusCombo,
        HMatchFour,
        VMatchFour,
        MatchL,
        MatchFive,
        MatchSix
    }
}
