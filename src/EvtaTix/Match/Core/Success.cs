namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The level is won. On the first entry the win is recorded and reported, the level-complete
    /// text plays over the board and then the win popup opens. When the popup reaches its reward,
    /// the moves left turn into bonuses and the board leaves this state to set them off; once the
    /// board settles it comes back here, and the popup goes on to its stars. A skip in the popup
    /// stops waiting for the board.
    /// </summary>
    public class Success : RGState<BoardManager>
    {
        private bool _won;
        private bool _skipped;
        private PostLevelWinPopupController _popup;

        public override void Begin()
        {
            if (_won)
            {
                if (!_skipped)
                {
                    _popup.InitWinEnd();
                }
                return;
            }

            _won = true;
            BoardSessionManager session = _context.CurrentSession;
            _context.GameRecorder.StopRecording(true);

            if (session.LevelEditingEnabled)
            {
                Events.Instance.Raise(new LevelStatEvent { Type = LevelStatEvent.EventType.Win });
                if (!SingletonGameObject<LevelTestManager>.Instance.ShouldUseAI)
                {
                    SingletonGameObject<UIManager>.Instance.OpenPopup<LevelEditorEndPopup>().Init("You won!", _context.RestartBoard);
                }
                return;
            }

            Events.Instance.Raise(new LevelEvent { LevelID = session.LevelId, Type = LevelEvent.EventType.Success, MovesRemaining = session.MovesRemaining, MovesMade = session.MovesMade });

            PlayerPersistenceManager player = SingletonGameObject<PlayerPersistenceManager>.Instance;
            if (session.IsLeagueLevel)
            {
                player.HandleLeagueLevelSuccess(session.LevelId, session.MovesRemaining);
            }
            else
            {
                player.HandleLevelSuccess(session.LevelId, _context.GameRecorder.CurrentRecordingString, session.MovesRemaining);
            }

            PooledItem<UnityEngine.Component> feedback = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(nameof(GameBoardAnimator), _context.BoardCenterPosition);
            ((GameBoardAnimator)feedback.MyComponent).Init(GameFeedbackTextOptions.LevelComplete, null, OpenWinPopup);
        }

        private void OpenWinPopup()
        {
            BoardSessionManager session = _context.CurrentSession;
            _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<PostLevelWinPopupController>();
            _popup.Init(session.LevelId, session.MovesRemaining, OnRewardShown, OnSkip, session.IsLeagueLevel);
        }

        public override void Update(float deltaTime)
        {
        }

        private void OnRewardShown()
        {
            if (_skipped)
            {
                _popup.InitWinEnd();
                return;
            }

            _context.PostWinEffects(_context.CurrentSession.MovesRemaining, () => _machine.ChangeState<Stable>());
        }

        private void OnSkip()
        {
            _skipped = true;
        }
    }
}
