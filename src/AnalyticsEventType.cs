/// <summary>
/// Analytics event kinds; each name is the event name that is sent.
/// </summary>
public enum AnalyticsEventType
{
	adjustAttribution,
	app_event,
	auth_event,
	daily_spin,
	equip_item,
	error_log,
	gui_interaction,
	league_event,
	level_event,
	local_notification,
	offline_event,
	orientation_event,
	playmaker_fsm,
	quest_complete,
	startup_flow
}
