/// <summary>
/// Campaign decision points; each name is the decision point's name on the campaign service.
/// </summary>
public enum DecisionPoint
{
	GameStart,
	LevelComplete,
	QuestComplete
}
