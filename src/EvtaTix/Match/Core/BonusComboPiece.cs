/*
 * Plays the effect when two bonus pieces combine into one board piece. Init records both source
 * pieces and picks the piece's colour, sprite and orientation; Matched later switches on the
 * ComboType flags to one effect method. The effect methods collect targets from GameBoard, start
 * VFXManager and AudioManager cues, lock the affected slots and schedule each target's Matched.
 * Those delays come from trail hit times, grid distances or fixed constants, and the
 * float-returning effects report how long the combo lasts so this piece's own match waits that
 * long. Two effects leave a follow-up in _pendingComboType, which Matched turns into a second
 * combo piece queued in BoardManager's PendingMatches. Init draws through _renderer, which Awake
 * points at the serialized sprite renderer, so Awake must run first.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A BonusPiece whose state is set in Init and read when Matched runs; each Init resets the
    /// origins and flags.
    /// </summary>
    public class BonusComboPiece : BonusPiece
    {
        /// <summary>
        /// Flag combination given to Init. Matched switches on its exact value, so a combination
        /// with no case, or None, plays no effect and the piece only matches after visualDelay.
        /// </summary>
        public ComboMatchType ComboType { get; private set; }
        /// <summary>
        /// Copies of the two source pieces' info taken in Init, so later edits to the caller's
        /// objects do not reach them. MatchFiveAndSix rewrites both before Matched reads them to
        /// build the follow-up piece.
        /// </summary>
        public BoardPieceInfo Origin1 { get; private set; }
        public BoardPieceInfo Origin2 { get; private set; }

        /// <summary>
        /// Follow-up combo left by an effect: the first round of TwoMatchSix sets MatchSix, and
        /// MatchFiveAndSix sets Regular | MatchFive. Init resets it to None, and any other value
        /// makes Matched spawn a second combo piece.
        /// </summary>
        private ComboMatchType _pendingComboType;
        /// <summary>
        /// Re-entry guard for Matched. Several effects call Matched on every piece on the board,
        /// and this flag keeps the combo from running twice; Init clears it.
        /// </summary>
        private bool _isMatched;
        /// <summary>
        /// Copied from Init's isPending. It selects the second round in TwoMatchSix and decides
        /// whether Regular | MatchSix reports an objective name.
        /// </summary>
        private bool _isDelayedPiece;

        /// <summary>
        /// Content ids of the two source pieces, held by reference, so Init's Reverse and
        /// MatchFourAndL's overwrite also change the caller's list. TwoMatchL, MatchFourAndL and
        /// MatchFiveAndSix index or convert it with no null check, so those combos need it set.
        /// </summary>
        private List<string> _originContentIds;
        /// <summary>
        /// True when both origins share a row. It chooses effect names, rotation and which set of
        /// lines breaks first.
        /// </summary>
        private bool _isHorizontalMatch;
        /// <summary>
        /// World midpoint between this piece and Origin2's slot, set in Init; the centre effects of
        /// TwoMatchFour, TwoMatchL and MatchFourAndL are drawn there.
        /// </summary>
        private Vector3 _centerPosition;

        /// <summary>
        /// Serialized renderer and animator; Awake hands them to the base class fields.
        /// </summary>
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private Animator _pieceAnimator;

        /// <summary>
        /// Runs base.Awake first, then replaces the base _renderer and _animator with the
        /// serialized ones, so every later use of _renderer in Init and OnDisable goes through
        /// _spriteRenderer.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _renderer = _spriteRenderer;
            _animator = _pieceAnimator;
        }

        /// <summary>
        /// After the base teardown, resets the renderer's local offset and scale, so the next time
        /// this object is enabled its sprite sits at the parent's origin at unit scale.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            _renderer.transform.localPosition = Vector3.zero;
            _renderer.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Sets up the combo from its two source pieces. info1 supplies the base info and cell and
        /// info2 only Origin2. comboType selects the effect, isPending hides the sprite and marks a
        /// delayed piece, and contentID picks the sprite (null clears it). originContentIds is kept
        /// by reference and may be reversed, and placeholder goes straight to base.Init.
        /// </summary>
        public void Init(Board board, BoardPieceInfo info1, BoardPieceInfo info2, ComboMatchType comboType,
            bool isPending = false, string contentID = null, List<string> originContentIds = null,
            bool placeholder = false)
        {
            // Puts the object on the effects raycast layer, looked up by name on every Init.
            gameObject.layer = LayerMask.NameToLayer(Constants.Constants.EffectsRaycastLayerName);

            // Clearing both flags lets an object that is initialised again match again, and drops
            // any follow-up left from an earlier combo.
            _isMatched = false;
            _pendingComboType = ComboMatchType.None;

            Origin1 = new BoardPieceInfo(info1);
            Origin2 = new BoardPieceInfo(info2);

            // The piece's own info starts as a copy of info1, so it takes Origin1's cell. It is
            // typed BonusCombo and marked not matchable.
            var info = new BoardPieceInfo(info1);
            info.Type = BoardPieceType.BonusCombo;
            info.IsMatchable = false;

            _originContentIds = originContentIds;
            // Colour comes from the SecondaryColor of whichever source is a MatchFive or MatchSix,
            // checking info1 first; if neither is, info1's Color stays. Example: info1 a Gem and
            // info2 a MatchSix give info2.SecondaryColor.
            if (info1.Type == BoardPieceType.MatchFive || info1.Type == BoardPieceType.MatchSix)
            {
                info.Color = info1.SecondaryColor;
            }
            else if (info2.Type == BoardPieceType.MatchFive || info2.Type == BoardPieceType.MatchSix)
            {
                info.Color = info2.SecondaryColor;
            }

            if (contentID != null)
            {
                _renderer.sprite = ContentManager.Instance.GetSprite(contentID);
            }
            else
            {
                _renderer.sprite = null;
            }

            // Base init runs before the orientation and centre steps below, so _centerPosition
            // reads transform.position after the base has set the piece up.
            base.Init(board, info, placeholder);

            ComboType = comboType;
            _isDelayedPiece = isPending;

            // Origins in the same row make a horizontal combo. The list is flipped horizontally
            // when Origin1 is right of Origin2, and vertically when Origin1 has the smaller row.
            // If it arrives in Origin1, Origin2 order, index 0 ends as the left source or the one
            // with the larger row.
            if (Origin1.Row == Origin2.Row)
            {
                _isHorizontalMatch = true;
                if (Origin1.Column > Origin2.Column && _originContentIds != null)
                {
                    _originContentIds.Reverse();
                }
            }
            else
            {
                _isHorizontalMatch = false;
                if (Origin1.Row < Origin2.Row && _originContentIds != null)
                {
                    _originContentIds.Reverse();
                }
            }

            // Midpoint of this piece and Origin2's slot. Example: positions (2,0,0) and (3,0,0)
            // give (2.5,0,0).
            _centerPosition = (transform.position +
                               GameBoard.GetSlot(Origin2.Row, Origin2.Column).transform.position) / 2f;
            // A pending piece keeps its renderer off but still carries its ComboType for Matched.
            if (isPending)
            {
                _renderer.enabled = false;
            }
        }

        /// <summary>
        /// Runs the combo at most once. The effect chosen by ComboType locks slots and schedules
        /// other pieces, its returned time is added to visualDelay for this piece's own base match,
        /// and any follow-up the effect set is spawned afterwards. isAjacentMatch is ignored, and
        /// base.Matched always receives false.
        /// </summary>
        public override void Matched(bool isAjacentMatch = false, float visualDelay = 0f)
        {
            if (_isMatched)
            {
                return;
            }

            _isMatched = true;
            var comboTime = 0f;
            // Cases are exact flag values, so the order of the two sources does not matter, but an
            // unlisted combination falls to default. The Four, L and Four|L effects return nothing
            // and leave comboTime at 0. Only the two Regular cases receive visualDelay; the others
            // time their targets from zero.
            switch (ComboType)
            {
                case ComboMatchType.MatchFour:
                    TwoMatchFour();
                    break;
                case ComboMatchType.MatchFive:
                    comboTime = TwoMatchFive();
                    break;
                case ComboMatchType.MatchSix:
                    comboTime = TwoMatchSix(_isDelayedPiece);
                    break;
                case ComboMatchType.MatchL:
                    TwoMatchL();
                    break;
                case ComboMatchType.Regular | ComboMatchType.MatchFive:
                    comboTime = MatchFiveAndRegular(visualDelay);
                    break;
                case ComboMatchType.Regular | ComboMatchType.MatchSix:
                    comboTime = MatchSixAndRegular(visualDelay);
                    break;
                case ComboMatchType.MatchFour | ComboMatchType.MatchL:
                    MatchFourAndL();
                    break;
                case ComboMatchType.MatchFour | ComboMatchType.MatchFive:
                    comboTime = MatchFourAndFive();
                    break;
                case ComboMatchType.MatchFour | ComboMatchType.MatchSix:
                    comboTime = MatchFourAndSix();
                    break;
                case ComboMatchType.MatchFive | ComboMatchType.MatchSix:
                    comboTime = MatchFiveAndSix();
                    break;
                case ComboMatchType.MatchL | ComboMatchType.MatchFive:
                    comboTime = MatchFiveAndL();
                    break;
                case ComboMatchType.MatchL | ComboMatchType.MatchSix:
                    comboTime = MatchSixAndL();
                    break;
                default:
                    break;
            }

            // Example: visualDelay 0.5 and a combo returning 1.2 match this piece after 1.7.
            var totalTime = visualDelay + comboTime;
            base.Matched(false, totalTime);

            // The default rainbow id uses MatchSix and this piece's colour. If the pending flags
            // include MatchFive, it uses MatchFive and the secondary colour of whichever origin is
            // MatchFive; after MatchFiveAndSix that is Origin1, which it retyped and recoloured.
            if (_pendingComboType != ComboMatchType.None)
            {
                var rainbowPieceId = BoardPieceUtilities.GetRainbowPieceID(BoardPieceType.MatchSix, Info.Color);
                if ((_pendingComboType & ComboMatchType.MatchFive) != ComboMatchType.None)
                {
                    rainbowPieceId = BoardPieceUtilities.GetRainbowPieceID(BoardPieceType.MatchFive,
                        Origin1.Type == BoardPieceType.MatchFive ? Origin1.SecondaryColor : Origin2.SecondaryColor);
                }

                // The follow-up is built from the current origins, which the effect may have
                // rewritten, passing true after the combo type. If that reaches Init as isPending,
                // the new piece's TwoMatchSix takes the second-round branch, which sets no further
                // follow-up. It is queued in PendingMatches and its effect starts after the same
                // total delay as this piece's match.
                var piece = BoardManager.Instance.CreateBonusComboPiece(Origin1, Origin2, _pendingComboType, true,
                    rainbowPieceId);
                BoardManager.Instance.PendingMatches.Add(new MatchInfo(piece));
                VFXManager.Instance.ActivateMatchSix(piece, visualDelay + comboTime);
            }
        }

        /// <summary>
        /// Regular | MatchFive always reports MATCH_FIVE_PIECE, and Regular | MatchSix reports
        /// MATCH_SIX_PIECE only for a delayed piece. Every other combo reports null, and spriteId
        /// always equals the returned name.
        /// </summary>
        protected override string GetObjectivePieceName(out string spriteId)
        {
            string name = null;
            if (ComboType == (ComboMatchType.Regular | ComboMatchType.MatchFive))
            {
                name = "MATCH_FIVE_PIECE";
            }
            else if (ComboType == (ComboMatchType.Regular | ComboMatchType.MatchSix) && _isDelayedPiece)
            {
                name = "MATCH_SIX_PIECE";
            }

            spriteId = name;
            return name;
        }

        /// <summary>
        /// Cross-shaped clear: both centre sprites are the colourless horizontal match-four sprite,
        /// and the whole row and column through this piece are collected, locked and matched
        /// outward from it.
        /// </summary>
        private void TwoMatchFour()
        {
            var spriteId = "NOCOLOR_H_MATCH_FOUR_PIECE";
            var sprites = new List<Sprite>
                {ContentManager.Instance.GetSprite(spriteId), ContentManager.Instance.GetSprite(spriteId)};
            // isLeft picks the effect variant from where this piece lies against Origin2.
            // Horizontally it is Right when this piece has the larger column; vertically it is
            // Right when it has the smaller row. Example: this piece at column 4 and Origin2 at
            // column 3 in one row give Combo_RocketRocket_Right_Horizontal.
            var isLeft = true;
            if (_isHorizontalMatch && Info.Column == Mathf.Max(Origin1.Column, Origin2.Column))
            {
                isLeft = false;
            }
            else if (!_isHorizontalMatch && Info.Row == Mathf.Min(Origin1.Row, Origin2.Row))
            {
                isLeft = false;
            }

            var rocketType = isLeft ? "Combo_RocketRocket_Left" : "Combo_RocketRocket_Right";
            rocketType += _isHorizontalMatch ? "_Horizontal" : "_Vertical";
            // Vertical combos turn the centre effect a quarter turn about z.
            var rotation = _isHorizontalMatch ? Quaternion.identity : Quaternion.Euler(0, 0, 90);
            VFXManager.Instance.InitBonusPieceComboCenter(_centerPosition, sprites, rocketType,
                Constants.Constants.BonusComboTwoRocketsDuration, rotation);

            var horLockedBoardObjs = new List<BoardBaseObject>();
            var horLockedSlots = new List<Slot>();
            // Lock time is VisibleBoardRowCount / (2 × BonusTrailMoveSpeed) plus the trail freeze
            // and the two-rocket duration. Example: 10 rows at speed 5 make the first term 1.
            var falloutTime =
                (Constants.Constants.VisibleBoardRowCount / (2f * Constants.Constants.BonusTrailMoveSpeed)) +
                Constants.Constants.BonusTrailFreezeDuration + Constants.Constants.BonusComboTwoRocketsDuration;

            // Both calls append to the same two lists, so row and column targets are locked and
            // matched in one pass.
            GameBoard.GetEntireRow(Info.Row, Info.Column, horLockedBoardObjs, horLockedSlots, true, true);
            GameBoard.GetEntireColumn(Info.Row, Info.Column, horLockedBoardObjs, horLockedSlots, true, true);
            VFXManager.Instance.InitLineBreakerEffect(true, transform.position,
                Constants.Constants.BonusComboTwoRocketsDuration);
            VFXManager.Instance.InitLineBreakerEffect(false, transform.position,
                Constants.Constants.BonusComboTwoRocketsDuration);
            AudioManager.Instance.PlaySound(AudioIdentifier.BONUS_COMBO);
            LockSlots(horLockedSlots, falloutTime);

            // Skips this piece, pieces already destroyed and types ShouldAffectByBonus rejects,
            // the filter every effect here uses. Each remaining piece waits distance / (2 ×
            // BonusTrailMoveSpeed) plus the rocket duration; for example, 3 units at speed 5 add
            // 0.3.
            foreach (var boardObj in horLockedBoardObjs)
            {
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    continue;
                }

                var delayTime = (boardObj.transform.position - transform.position).magnitude /
                                (2f * Constants.Constants.BonusTrailMoveSpeed) +
                                Constants.Constants.BonusComboTwoRocketsDuration;
                boardObj.Matched(false, delayTime);
            }
        }

        /// <summary>
        /// Two-bomb area blast around this piece. isLeft is chosen as in TwoMatchFour and gives
        /// names such as Combo_H_BombBomb_R or Combo_V_BombBomb_T.
        /// </summary>
        private void TwoMatchL()
        {
            var isLeft = true;
            if (_isHorizontalMatch && Info.Column == Mathf.Max(Origin1.Column, Origin2.Column))
            {
                isLeft = false;
            }
            else if (!_isHorizontalMatch && Info.Row == Mathf.Min(Origin1.Row, Origin2.Row))
            {
                isLeft = false;
            }

            var bombType = $"Combo_{(_isHorizontalMatch ? "H" : "V")}_BombBomb_" +
                           $"{(_isHorizontalMatch ? (isLeft ? "L" : "R") : (isLeft ? "T" : "B"))}";
            // Both source sprites for the centre effect are looked up from _originContentIds, so
            // it must be set.
            VFXManager.Instance.InitBombBombEffect(_centerPosition,
                _originContentIds.ConvertAll(x => ContentManager.Instance.GetSprite(x)), bombType,
                Constants.Constants.BonusComboTwoBombsDuration);

            List<BoardBaseObject> lockedPieces = new List<BoardBaseObject>();
            List<Slot> lockedSlots = new List<Slot>();
            List<BoardBaseObject> removed = new List<BoardBaseObject>();
            // GetAoE fills the three lists; the slot positions feed the explosion effect, which
            // also receives removed and this piece.
            GameBoard.GetAoE(Info.Row, Info.Column, 4, lockedPieces, lockedSlots, 3, removed);
            var pos = lockedSlots.ConvertAll(s => s.transform.position).ToList();
            VFXManager.Instance.InitAoe3Explosion(transform.position, pos,
                Constants.Constants.BonusComboTwoBombsExplosionDelay, true, removed, this, 4,
                Constants.Constants.BonusComboTwoBombsExplosionDelay - 0.25f);
            AudioManager.Instance.PlaySound(AudioIdentifier.LAVA_X_LAVA);
            // Slots unlock 1 before BonusComboTwoBombsDuration ends.
            LockSlots(lockedSlots, Constants.Constants.BonusComboTwoBombsDuration - 1);

            foreach (var boardObj in lockedPieces)
            {
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    continue;
                }

                // Delay grows with the larger of the row and column gaps, at a tenth of
                // AOE3ExplosionDuration per step. Example: 2 rows and 1 column away gives dist 2
                // and waits 0.2 × AOE3ExplosionDuration plus the explosion delay.
                var rowDist = Mathf.Abs(boardObj.Info.Row - Info.Row);
                var colDist = Mathf.Abs(boardObj.Info.Column - Info.Column);
                var dist = Mathf.Max(rowDist, colDist);
                var delay = dist * Constants.Constants.AOE3ExplosionDuration / 10f +
                            Constants.Constants.BonusComboTwoBombsExplosionDelay;
                boardObj.Matched(false, delay);
            }
        }

        /// <summary>
        /// Rocket plus bomb: clears three rows and three columns centred on this piece, fewer at
        /// the board edge. Lines along the combo's direction break first and the crossing lines
        /// break BonusComboSecondEffectDelay later.
        /// </summary>
        private void MatchFourAndL()
        {
            var spriteId1 = "NOCOLOR_H_MATCH_FOUR_PIECE";

            var isLeft = true;
            if (_isHorizontalMatch && Info.Column == Mathf.Max(Origin1.Column, Origin2.Column))
            {
                isLeft = false;
            }
            else if (!_isHorizontalMatch && Info.Row == Mathf.Min(Origin1.Row, Origin2.Row))
            {
                isLeft = false;
            }

            // A source id equal to the colourless L piece maps to Bomb, anything else to Rock,
            // giving names like Combo_H_RockBomb_L. One entry of _originContentIds is then
            // overwritten with the colourless match-four id: index 0 when it is Rock, otherwise
            // index 1.
            var spriteId2 = _originContentIds[0] == "NOCOLOR_MATCH_L_PIECE" ? "Bomb" : "Rock";
            var spriteId3 = _originContentIds[1] == "NOCOLOR_MATCH_L_PIECE" ? "Bomb" : "Rock";
            var rocketType =
                $"Combo_{(_isHorizontalMatch ? "H" : "V")}_{spriteId2}{spriteId3}_{(_isHorizontalMatch ? (isLeft ? "L" : "R") : (isLeft ? "T" : "B"))}";
            if (spriteId2 == "Rock")
            {
                _originContentIds[0] = spriteId1;
            }
            else
            {
                _originContentIds[1] = spriteId1;
            }

            VFXManager.Instance.InitBonusPieceComboCenter(_centerPosition,
                _originContentIds.ConvertAll(x => ContentManager.Instance.GetSprite(x)), rocketType,
                Constants.Constants.BonusComboRocketBombDuration + Constants.Constants.BonusComboSecondEffectDelay);

            var verLockedBoardObjs = new List<BoardBaseObject>();
            var verLockedSlots = new List<Slot>();
            var horLockedBoardObjs = new List<BoardBaseObject>();
            var horLockedSlots = new List<Slot>();
            // Maps each neighbour line's world offset to true for the neighbouring rows and false
            // for the neighbouring columns, for Init3X3Trails. The four offsets differ, so Add
            // never meets a duplicate key.
            var offsetPos = new Dictionary<Vector3, bool>();

            GameBoard.GetEntireRow(Info.Row, Info.Column, horLockedBoardObjs, horLockedSlots, true, true);
            GameBoard.GetEntireColumn(Info.Row, Info.Column, verLockedBoardObjs, verLockedSlots, true, true);

            // Neighbour lines are added only inside 0..RowCount-1 and 0..ColCount-1, so a piece on
            // an edge clears two lines in that direction instead of three.
            if (Info.Row - 1 >= 0)
            {
                GameBoard.GetEntireRow(Info.Row - 1, Info.Column, horLockedBoardObjs, horLockedSlots, true, true);
                var neighborPos = transform.position + new Vector3(0, -1);
                offsetPos.Add(neighborPos, true);

            }
            if (Info.Row + 1 <= GameBoard.RowCount - 1)
            {
                GameBoard.GetEntireRow(Info.Row + 1, Info.Column, horLockedBoardObjs, horLockedSlots, true, true);
                var neighborPos = transform.position + new Vector3(0, 1);
                offsetPos.Add(neighborPos, true);

            }
            if (Info.Column - 1 >= 0)
            {
                GameBoard.GetEntireColumn(Info.Row, Info.Column - 1, verLockedBoardObjs, verLockedSlots, true, true);
                var neighborPos = transform.position + new Vector3(-1, 0);
                offsetPos.Add(neighborPos, false);

            }
            if (Info.Column + 1 <= GameBoard.ColCount - 1)
            {
                GameBoard.GetEntireColumn(Info.Row, Info.Column + 1, verLockedBoardObjs, verLockedSlots, true, true);
                var neighborPos = transform.position + new Vector3(1, 0);
                offsetPos.Add(neighborPos, false);
            }

            // Same lock formula as TwoMatchFour, with the second-effect delay and
            // BonusComboRocketBombDuration in place of the rocket duration.
            var falloutTime =
                (Constants.Constants.VisibleBoardRowCount / (2f * Constants.Constants.BonusTrailMoveSpeed)) +
                Constants.Constants.BonusTrailFreezeDuration + Constants.Constants.BonusComboSecondEffectDelay +
                Constants.Constants.BonusComboRocketBombDuration;
            VFXManager.Instance.Init3X3Trails(transform.position, Info.Color, offsetPos,
                Constants.Constants.BonusComboRocketBombDuration, Constants.Constants.BonusComboSecondEffectDelay,
                _isHorizontalMatch);
            AudioManager.Instance.PlaySound(AudioIdentifier.BONUS_COMBO);
            LockSlots(horLockedSlots, falloutTime);
            LockSlots(verLockedSlots, falloutTime);
            // Horizontal combos break rows first and vertical ones columns first. Each piece waits
            // distance / (2 × BonusTrailMoveSpeed) plus the rocket-bomb duration, and the second
            // set adds BonusComboSecondEffectDelay.
            var firstEffectTargets = _isHorizontalMatch ? horLockedBoardObjs : verLockedBoardObjs;
            var secondEffectTargets = !_isHorizontalMatch ? horLockedBoardObjs : verLockedBoardObjs;
            foreach (var boardObj in firstEffectTargets)
            {
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    continue;
                }

                var firstDelayTime = (boardObj.transform.position - transform.position).magnitude /
                                     (2f * Constants.Constants.BonusTrailMoveSpeed);
                boardObj.Matched(false, firstDelayTime + Constants.Constants.BonusComboRocketBombDuration);
            }

            foreach (var boardObj in secondEffectTargets)
            {
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    continue;
                }

                var secondDelayTime = (boardObj.transform.position - transform.position).magnitude /
                                      (2f * Constants.Constants.BonusTrailMoveSpeed);
                boardObj.Matched(false, secondDelayTime + Constants.Constants.BonusComboSecondEffectDelay +
                                        Constants.Constants.BonusComboRocketBombDuration);
            }
        }

        /// <summary>
        /// Match-five with a regular piece: every visible piece of this colour that the colour
        /// breaker affects gets a trail, and all of them match together at the last hit. delay
        /// shifts every scheduled time, but the returned time excludes it because Matched adds
        /// visualDelay itself; with no such piece nothing happens and 0 is returned.
        /// </summary>
        private float MatchFiveAndRegular(float delay)
        {
            var allBoardObjs = GameBoard.FindAllVisiblePieces(Info.Color);
            var atkTime = 0f;
            if (allBoardObjs.Any(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)))
            {
                // The check requires at least one affected piece, so the filtered list is not
                // empty when it reaches LaunchM5Trails.
                allBoardObjs = allBoardObjs.Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type))
                    .ToList();
                var count = allBoardObjs.Count;
                var lockedBoardObjs = new List<BoardBaseObject>();
                var targetPositions = allBoardObjs
                    .ConvertAll(p => p.transform.position).ToList();
                // hitTimes[i] is when the trail reaches allBoardObjs[i]; the last entry sets
                // atkTime.
                var hitTimes = VFXManager.Instance.LaunchM5Trails(this, targetPositions, Info.Color, delay);
                atkTime = hitTimes.Last();
                var expDeyTime = atkTime + Constants.Constants.IdolExplosionDuration;
                // This slot and each target's slot stay locked until the idol explosion after the
                // last hit has finished, counted from delay.
                GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(expDeyTime + delay);
                for (var i = 0; i < count; i++)
                {
                    var boardObj = allBoardObjs[i];
                    if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                    {
                        continue;
                    }

                    GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column).LockSlot(expDeyTime + delay);
                    VFXManager.Instance.ActivatePieceWithBeamBurst(boardObj, hitTimes[i] + delay);
                    lockedBoardObjs.Add(boardObj);
                }

                // Targets are matched only after the loop, all at atkTime + delay, once each has
                // been locked and had its burst scheduled.
                foreach (var boardObj in lockedBoardObjs)
                {
                    boardObj.Matched(false, atkTime + delay);
                }
            }

            return atkTime;
        }

        /// <summary>
        /// Match-six with a regular piece: picks a random other colour, recolours that colour's
        /// Gems to this piece's colour, then explodes this colour's affected pieces together with
        /// the valid pieces of the chosen colour. Returns the explosion's end time, excluding
        /// delay.
        /// </summary>
        private float MatchSixAndRegular(float delay)
        {
            var allBoardObjs = GameBoard.FindAllVisiblePieces(Info.Color);
            allBoardObjs = allBoardObjs.Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            var targets = allBoardObjs.ToList();
            var color = BoardPieceColor.NoColor;
            // Rerolls with the board's colour weights until the result differs from this piece's
            // colour.
            do
            {
                color = BoardPieceUtilities.SpawnRandomColor(GameBoard.BoardColorCumulativeProb);
            } while (color == Info.Color);

            var convBoardObjs = GameBoard.FindAllVisiblePieces(color);
            convBoardObjs = convBoardObjs.Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            var convPositions = convBoardObjs.ConvertAll(p => p.transform.position).ToList();
            var comboTime = 0f;
            // With no affected piece of the chosen colour, comboTime stays 0 and only this
            // colour's pieces explode.
            if (convBoardObjs.Count > 0)
            {
                var count = convBoardObjs.Count;
                var hitTimes = VFXManager.Instance.LaunchM6Trails(this, convPositions, Info.Color, delay);
                comboTime = hitTimes.Last();
                AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_ARC_SOUND,
                    Constants.Constants.MatchSixTrailLaunchDelay + delay);
                for (var i = 0; i < count; i++)
                {
                    var boardObj = convBoardObjs[i];
                    if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                    {
                        continue;
                    }

                    // Each Gem is replaced by a copy in this piece's colour, marked movable, 0.2
                    // after its trail lands; other valid pieces of the chosen colour join targets
                    // unchanged.
                    if (boardObj.Info.Type.Equals(BoardPieceType.Gem))
                    {
                        var info = new BoardPieceInfo(boardObj.Info);
                        info.Color = Info.Color;
                        info.IsMovable = true;
                        boardObj = BoardManager.Instance.ReplacePiece(boardObj, info, false,
                            new Vector3(), hitTimes[i] + delay + 0.2f);
                        VFXManager.Instance.TransformPieceColorBurst(boardObj, delay + hitTimes[i]);
                        AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_COLOR_CHANGE, delay + hitTimes[i]);
                    }

                    targets.Add(boardObj);
                }
            }

            // expTimes lines up with targets, and iBoard advances before the skip check so the
            // index stays aligned. Example: the fourth target uses expTimes[3] even when the
            // second was skipped.
            var expTimes = VFXManager.Instance.InitGumballExplosionEffect(transform.position, targets,
                comboTime + delay);
            // gumballExpiredTime is the trail time plus the last explosion time, and slots stay
            // locked until the idol explosion after that, plus delay.
            var gumballExpiredTime = comboTime + expTimes.Last();
            var expiredTime = gumballExpiredTime + Constants.Constants.IdolExplosionDuration + delay;
            GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(expiredTime);
            AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_WOOSH, comboTime + delay);
            var iBoard = -1;
            foreach (var boardObj in targets)
            {
                iBoard++;
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    continue;
                }

                GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column).LockSlot(expiredTime);
                VFXManager.Instance.ActivatePieceWithBeamBurst(boardObj, expTimes[iBoard] + delay + comboTime, true);
                boardObj.Matched(false, gumballExpiredTime + delay);
            }

            AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_BREAK, gumballExpiredTime + delay);
            return gumballExpiredTime;
        }

        /// <summary>
        /// Match-four with match-five: trails hit every affected piece of this colour, Gems among
        /// them become colourless MatchFive or MatchSix pieces, and all targets then break one
        /// after another from explodeTime. Times start at zero; visualDelay reaches only this
        /// piece's own match.
        /// </summary>
        private float MatchFourAndFive()
        {
            var allBoardObjs = GameBoard.FindAllVisiblePieces(Info.Color);
            allBoardObjs = allBoardObjs.Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            var targets = allBoardObjs.ToList();
            var count = allBoardObjs.Count;
            var targetPositions = allBoardObjs
                .ConvertAll(p => p.transform.position).ToList();
            // If no piece of this colour qualifies, hitList holds only the end explosion's wait.
            // Unlike MatchFiveAndRegular, there is no count guard here.
            var hitList = VFXManager.Instance.LaunchM5Trails(this, targetPositions, Info.Color);
            var explodeTime = hitList.Last();
            var expDeyTime = explodeTime + Constants.Constants.IdolExplosionDuration;
            GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(expDeyTime);

            // targets starts as a copy of allBoardObjs. Skipped pieces are removed and replaced
            // Gems are moved to its end, so they break last.
            for (var i = 0; i < count; i++)
            {
                var boardObj = allBoardObjs[i];
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    targets.Remove(boardObj);
                    continue;
                }

                GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column).LockSlot(expDeyTime);
                if (boardObj.Info.Type.Equals(BoardPieceType.Gem))
                {
                    targets.Remove(boardObj);
                    var info = new BoardPieceInfo(boardObj.Info);
                    // GenerateFloat below 0.5 gives MatchFive, otherwise MatchSix; the swap
                    // happens when that piece's trail lands.
                    info.Type = (RandomNumberManager.Instance.GenerateFloat() < 0.5 ? BoardPieceType.MatchFive : BoardPieceType.MatchSix);
                    info.Color = BoardPieceColor.NoColor;
                    info.IsMovable = true;
                    boardObj = BoardManager.Instance.ReplacePiece(boardObj, info, false,
                        new Vector3(), hitList[i]);
                    targets.Add(boardObj);
                }

                VFXManager.Instance.ActivatePieceWithBeamBurst(boardObj, hitList[i]);
            }

            // The i-th target matches at explodeTime + i × ComboEffectPieceBreakingDelay. Example:
            // with a step of 0.05, the third target waits explodeTime + 0.1.
            var iPiece = 0;
            foreach (var boardObj in targets)
            {
                var timeDelay = iPiece * Constants.Constants.ComboEffectPieceBreakingDelay;
                boardObj.Matched(false, explodeTime + timeDelay);
                iPiece++;
            }

            return explodeTime;
        }

        /// <summary>
        /// Match-four with match-six: Gems of a random other colour are recoloured to this colour.
        /// A gumball explosion then runs over this colour's pieces, turning each Gem into a
        /// colourless MatchFive or MatchSix, and the survivors break one after another.
        /// </summary>
        private float MatchFourAndSix()
        {
            var nextColor = BoardPieceColor.NoColor;
            do
            {
                nextColor = BoardPieceUtilities.SpawnRandomColor(GameBoard.BoardColorCumulativeProb);
            } while (nextColor.Equals(Info.Color));

            // convertedPieces holds this colour's affected pieces. Recoloured Gems of nextColor
            // are appended to it, but non-Gem pieces of nextColor are not.
            var convertedPieces = GameBoard.FindAllVisiblePieces(Info.Color).Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            var finalPieces = GameBoard.FindAllVisiblePieces(nextColor).Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            var explodeTime = 0f;
            if (finalPieces.Count > 0)
            {
                AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_ARC_SOUND,
                    Constants.Constants.MatchSixTrailLaunchDelay);
                var count = finalPieces.Count;
                var hitList = VFXManager.Instance.LaunchM6Trails(this,
                    finalPieces.ConvertAll(p => p.transform.position).ToList(),
                    Info.Color);
                explodeTime = hitList.Last();
                for (var i = 0; i < count; i++)
                {
                    var boardObj = finalPieces[i];
                    if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                    {
                        continue;
                    }

                    // The copied info keeps Type Gem, so the recoloured piece also enters the Gem
                    // branch of the second loop.
                    if (boardObj.Info.Type.Equals(BoardPieceType.Gem))
                    {
                        var info = new BoardPieceInfo(boardObj.Info);
                        info.Color = Info.Color;
                        info.IsMovable = true;
                        boardObj = BoardManager.Instance.ReplacePiece(boardObj, info, false,
                            new Vector3(), hitList[i] + 0.2f);
                        VFXManager.Instance.TransformPieceColorBurst(boardObj, hitList[i]);
                        AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_COLOR_CHANGE, hitList[i]);
                        convertedPieces.Add(boardObj);
                    }
                }
            }

            // affectedCount fixes the loop bound, and expTimes lines up with convertedPieces.
            // lockedBoardObjs is the list that is edited (skips removed, swapped Gems moved to the
            // end) and finally matched.
            var affectedCount = convertedPieces.Count;
            var lockedBoardObjs = convertedPieces.ToList();
            var expTimes = VFXManager.Instance.InitGumballExplosionEffect(transform.position, convertedPieces,
                explodeTime);
            var gumballExpiredTime = explodeTime + expTimes.Last();
            var expiredTime = gumballExpiredTime + Constants.Constants.IdolExplosionDuration;
            GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(expiredTime);
            AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_WOOSH, explodeTime);
            for (var i = 0; i < affectedCount; i++)
            {
                var boardObj = convertedPieces[i];
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    lockedBoardObjs.Remove(boardObj);
                    continue;
                }

                GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column).LockSlot(expiredTime);
                if (boardObj.Info.Type.Equals(BoardPieceType.Gem))
                {
                    lockedBoardObjs.Remove(boardObj);
                    var info = new BoardPieceInfo(boardObj.Info);
                    info.Color = BoardPieceColor.NoColor;
                    // Even odds between MatchFive and MatchSix; the replacement happens when the
                    // explosion reaches that piece.
                    info.Type = (RandomNumberManager.Instance.GenerateFloat() < 0.5 ? BoardPieceType.MatchFive : BoardPieceType.MatchSix);
                    info.IsMovable = true;
                    boardObj = BoardManager.Instance.ReplacePiece(boardObj, info, false,
                        new Vector3(), expTimes[i] + explodeTime);
                    lockedBoardObjs.Add(boardObj);
                }

                VFXManager.Instance.ActivatePieceWithBeamBurst(boardObj, expTimes[i] + explodeTime, true);
            }

            // Same stagger as MatchFourAndFive, counted from gumballExpiredTime.
            var iBoard = 0;
            foreach (var boardObj in lockedBoardObjs)
            {
                var timeDelay = iBoard * Constants.Constants.ComboEffectPieceBreakingDelay;
                boardObj.Matched(false, gumballExpiredTime + timeDelay);
                iBoard++;
            }

            return gumballExpiredTime;
        }

        /// <summary>
        /// Same flow as MatchFourAndFive, except that Gems become colourless MatchL pieces.
        /// </summary>
        private float MatchFiveAndL()
        {
            var allBoardObjs = GameBoard.FindAllVisiblePieces(Info.Color);
            allBoardObjs = allBoardObjs.Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            var targets = allBoardObjs.ToList();
            var count = allBoardObjs.Count;
            var targetPositions = allBoardObjs
                .ConvertAll(p => p.transform.position).ToList();
            var hitList = VFXManager.Instance.LaunchM5Trails(this, targetPositions, Info.Color);
            var explodeTime = hitList.Last();
            var expDeyTime = explodeTime + Constants.Constants.IdolExplosionDuration;
            GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(expDeyTime);
            for (var i = 0; i < count; i++)
            {
                var boardObj = allBoardObjs[i];
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    targets.Remove(boardObj);
                    continue;
                }

                GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column).LockSlot(expDeyTime);
                if (boardObj.Info.Type.Equals(BoardPieceType.Gem))
                {
                    targets.Remove(boardObj);
                    var info = new BoardPieceInfo(boardObj.Info);
                    info.Type = BoardPieceType.MatchL;
                    info.Color = BoardPieceColor.NoColor;
                    info.IsMovable = true;
                    boardObj = BoardManager.Instance.ReplacePiece(boardObj, info, false,
                        new Vector3(), hitList[i]);
                    targets.Add(boardObj);
                }

                VFXManager.Instance.ActivatePieceWithBeamBurst(boardObj, hitList[i]);
            }

            var iPiece = 0;
            foreach (var boardObj in targets)
            {
                var timeDelay = iPiece * Constants.Constants.ComboEffectPieceBreakingDelay;
                boardObj.Matched(false, explodeTime + timeDelay);
                iPiece++;
            }

            return explodeTime;
        }

        /// <summary>
        /// Same flow as MatchFourAndSix, except that Gems reached by the explosion become
        /// colourless MatchL pieces.
        /// </summary>
        private float MatchSixAndL()
        {
            var nextColor = BoardPieceColor.NoColor;
            do
            {
                nextColor = BoardPieceUtilities.SpawnRandomColor(GameBoard.BoardColorCumulativeProb);
            } while (nextColor.Equals(Info.Color));

            var convertedPieces = GameBoard.FindAllVisiblePieces(Info.Color).Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            var finalPieces = GameBoard.FindAllVisiblePieces(nextColor).Where(p => BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            var explodeTime = 0f;
            if (finalPieces.Count > 0)
            {
                AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_ARC_SOUND,
                    Constants.Constants.MatchSixTrailLaunchDelay);
                var count = finalPieces.Count;
                var hitList = VFXManager.Instance.LaunchM6Trails(this,
                    finalPieces.ConvertAll(p => p.transform.position).ToList(),
                    Info.Color);
                explodeTime = hitList.Last();
                for (var i = 0; i < count; i++)
                {
                    var boardObj = finalPieces[i];
                    if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                    {
                        continue;
                    }

                    if (boardObj.Info.Type.Equals(BoardPieceType.Gem))
                    {
                        var info = new BoardPieceInfo(boardObj.Info);
                        info.Color = Info.Color;
                        info.IsMovable = true;
                        boardObj = BoardManager.Instance.ReplacePiece(boardObj, info, false,
                            new Vector3(), hitList[i] + 0.2f);
                        VFXManager.Instance.TransformPieceColorBurst(boardObj, hitList[i]);
                        AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_COLOR_CHANGE, hitList[i]);
                        convertedPieces.Add(boardObj);
                    }
                }
            }

            var affectedCount = convertedPieces.Count;
            var lockedBoardObjs = convertedPieces.ToList();
            var expTimes = VFXManager.Instance.InitGumballExplosionEffect(transform.position, convertedPieces,
                explodeTime);
            var gumballExpiredTime = explodeTime + expTimes.Last();
            var expiredTime = gumballExpiredTime + Constants.Constants.IdolExplosionDuration;
            GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(expiredTime);
            AudioManager.Instance.PlaySound(AudioIdentifier.MATCH_6_WOOSH, explodeTime);
            for (var i = 0; i < affectedCount; i++)
            {
                var boardObj = convertedPieces[i];
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    lockedBoardObjs.Remove(boardObj);
                    continue;
                }

                GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column).LockSlot(expiredTime);
                if (boardObj.Info.Type.Equals(BoardPieceType.Gem))
                {
                    lockedBoardObjs.Remove(boardObj);
                    var info = new BoardPieceInfo(boardObj.Info);
                    info.Color = BoardPieceColor.NoColor;
                    info.Type = BoardPieceType.MatchL;
                    info.IsMovable = true;
                    boardObj = BoardManager.Instance.ReplacePiece(boardObj, info, false,
                        new Vector3(), expTimes[i] + explodeTime);
                    lockedBoardObjs.Add(boardObj);
                }

                VFXManager.Instance.ActivatePieceWithBeamBurst(boardObj, expTimes[i] + explodeTime, true);
            }

            var iBoard = 0;
            foreach (var boardObj in lockedBoardObjs)
            {
                var timeDelay = iBoard * Constants.Constants.ComboEffectPieceBreakingDelay;
                boardObj.Matched(false, gumballExpiredTime + timeDelay);
                iBoard++;
            }

            return gumballExpiredTime;
        }

        /// <summary>
        /// Match-five pair: both origin slots and every valid piece GetAllPieces returns are locked
        /// for PieceM5x2Duration, and the pieces are matched after PieceM5x2ExplodeDelay. Returns
        /// 0, so this piece's own match waits only visualDelay.
        /// </summary>
        private float TwoMatchFive()
        {
            var allBoardObjs = GameBoard.GetAllPieces();

            var duration = Constants.Constants.PieceM5x2Duration;
            var secondMatchSlot = GameBoard.GetSlot(Origin2.Row, Origin2.Column);
            VFXManager.Instance.FiveAndFive(transform.position, secondMatchSlot.transform.position,
                _isHorizontalMatch, _originContentIds);

            GameBoard.GetSlot(Origin1.Row, Origin1.Column).LockSlot(duration);
            GameBoard.GetSlot(Origin2.Row, Origin2.Column).LockSlot(duration);

            foreach (var boardObj in allBoardObjs)
            {
                var delayTime = Constants.Constants.PieceM5x2ExplodeDelay;
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    continue;
                }

                var slot = GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column);
                slot.LockSlot(duration);
                boardObj.Matched(false, delayTime);
            }

            return 0;
        }

        private float MatchFiveAndSix()
        {
            var allBoardObjs = GameBoard.GetAllPieces();

            var duration = Constants.Constants.Match5x6Duration;
            var secondMatchSlot = GameBoard.GetSlot(Origin2.Row, Origin2.Column);

            // The MatchFive origin's colour is m5Color and the other origin's is m6Color. A
            // content id containing _MATCH_FIVE_PIECE maps to Sprinkle, anything else to Gumball,
            // giving names like Sprinkle_Gumball_H.
            var m5Color = Origin1.Type == BoardPieceType.MatchFive ? Origin1.SecondaryColor : Origin2.SecondaryColor;
            var m6Color = Origin1.Type == BoardPieceType.MatchFive ? Origin2.SecondaryColor : Origin1.SecondaryColor;
            var m5Content = _originContentIds[0].Contains("_MATCH_FIVE_PIECE") ? "Sprinkle" : "Gumball";
            var m6Content = _originContentIds[1].Contains("_MATCH_FIVE_PIECE") ? "Sprinkle" : "Gumball";
            var rocketType =
                $"{m5Content}_{m6Content}_{(_isHorizontalMatch ? "H" : "V")}";
            VFXManager.Instance.FiveAndSix(transform.position, secondMatchSlot.transform.position, _isHorizontalMatch,
                m5Color, m6Color, rocketType);

            GameBoard.GetSlot(Origin1.Row, Origin1.Column).LockSlot(duration);
            GameBoard.GetSlot(Origin2.Row, Origin2.Column).LockSlot(duration);

            // Every valid piece matches at duration, the same time this method returns.
            foreach (var boardObj in allBoardObjs)
            {
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    continue;
                }

                var slot = GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column);
                slot.LockSlot(duration);
                boardObj.Matched(false, duration);
            }

            // Sets up the follow-up: Origin1 becomes the MatchFive with m5Color and Origin2 a Gem.
            // Matched then spawns a Regular | MatchFive piece and takes its rainbow colour from
            // Origin1.
            _pendingComboType = ComboMatchType.Regular | ComboMatchType.MatchFive;
            Origin1.SecondaryColor = m5Color;
            Origin1.Type = BoardPieceType.MatchFive;
            Origin2.Type = BoardPieceType.Gem;
            return duration;
        }

        /// <summary>
        /// Match-six pair in two rounds. A piece that is not delayed uses the Anim1 timings, locks
        /// both origin slots and sets a MatchSix follow-up; a delayed piece uses the Anim2 timings
        /// and sets none. Either round locks every valid piece for the animation length and matches
        /// it at the returned explosion delay.
        /// </summary>
        private float TwoMatchSix(bool secondRound)
        {
            var allBoardObjs = GameBoard.GetAllPieces();

            var duration = secondRound
                ? Constants.Constants.Match6x2Anim2Length
                : Constants.Constants.Match6x2Anim1Length;
            var delayTime = secondRound
                ? Constants.Constants.Match6x2Explosion2Delay
                : Constants.Constants.Match6x2Explosion1Delay;

            VFXManager.Instance.SixAndSix(secondRound, _originContentIds);
            if (!secondRound)
            {
                GameBoard.GetSlot(Origin1.Row, Origin1.Column).LockSlot(duration);
                GameBoard.GetSlot(Origin2.Row, Origin2.Column).LockSlot(duration);
            }

            foreach (var boardObj in allBoardObjs)
            {
                if (boardObj == this || boardObj.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(boardObj.Info.Type))
                {
                    continue;
                }

                var slot = GameBoard.GetSlot(boardObj.Info.Row, boardObj.Info.Column);
                slot.LockSlot(duration);
                boardObj.Matched(false, delayTime);
            }

            if (!secondRound)
            {
                _pendingComboType = ComboMatchType.MatchSix;
            }

            return delayTime;
        }
    }
}
