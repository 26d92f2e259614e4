/*
 * Starts the next incomplete level on the board scene: it records that level as last played, not
 * yet won and not a league level, spends a life, then loads the scene.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class LoadBoardScene : FsmStateAction
    {
        public override void OnEnter()
        {
            PlayerPersistenceManager.Instance.LastPlayedLevel.LevelId =
              PlayerPersistenceManager.Instance.NextIncompleteLevelId;
            PlayerPersistenceManager.Instance.LastPlayedLevel.Success = false;
            PlayerPersistenceManager.Instance.LastPlayedLevel.IsLeagueLevel = false;
            PlayerPersistenceManager.Instance.ConsumeLife();
            GameSceneManager.Instance.LoadScene(SceneType.BoardScene);

            Finish();
        }
    }
}
