/*
 * Places a fixed set of HUD notices into left and right holder slots and fades them in or out.
 * Init builds the working lists and subscribes four event handlers. Each handler re-initialises
 * the notices of one exact type and then rebuilds the layout through UpdateNotices. UpdateNotices
 * assigns each active notice to a side, gives every notice a target state and holder, and starts a
 * coroutine that waits for any running batch before tweening every notice. Init must run before
 * any handler, because the lists are only created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Orientation;
using UnityEngine;

public class NoticesController : MonoBehaviour
{
    [Header("Animation:")]
    [SerializeField] private float _fadeDuration;
    [SerializeField] private LeanTweenType _fadeInEase;
    [SerializeField] private LeanTweenType _fadeOutEase;
    
    [Header("Notices:")]
    [SerializeField] private Notice[] _notices;
    [SerializeField] private RectTransform[] _noticeHoldersLeft;
    [SerializeField] private RectTransform[] _noticeHoldersRight;
    /// <summary>
    /// Scratch lists emptied and refilled on every UpdateNotices call; the timed lists are sorted
    /// and then appended after the untimed notices of the same side.
    /// </summary>
    private List<Notice> _timedNoticesLeft;
    private List<Notice> _timedNoticesRight;
    private List<Notice> _activeNoticesLeft;
    private List<Notice> _activeNoticesRight;
    private List<Notice> _inactiveNotices;

    [Header("Misc:")]
    [SerializeField] private RectTransform _rectTransform;

    /// <summary>
    /// Set while a batch of tweens runs; StartNoticeTransitions waits on it, so a new batch never
    /// starts before OnTransitionComplete clears it.
    /// </summary>
    private bool _transitioning = false;

    public void Init()
    {
        _transitioning = false;
        _timedNoticesLeft = new List<Notice>();
        _timedNoticesRight = new List<Notice>();
        _activeNoticesLeft = new List<Notice>();
        _activeNoticesRight = new List<Notice>();
        _inactiveNotices = new List<Notice>();

        InitNotices();
        
        Events.Instance.AddListener<NewMailHUDEvent>(OnNewMailHUDEvent);
        Events.Instance.AddListener<InviteFriendsHUDEvent>(OnInviteFriendsHUDEvent);
        Events.Instance.AddListener<LeagueDataUpdatedEvent>(OnLeagueDataUpdated);
        Events.Instance.AddListener<DailySpinHUDEvent>(OnDailySpinEvent);
    }
    
    public void Clear()
    {
        Events.Instance.RemoveListener<NewMailHUDEvent>(OnNewMailHUDEvent);
        Events.Instance.RemoveListener<InviteFriendsHUDEvent>(OnInviteFriendsHUDEvent);
        Events.Instance.RemoveListener<LeagueDataUpdatedEvent>(OnLeagueDataUpdated);
        Events.Instance.RemoveListener<DailySpinHUDEvent>(OnDailySpinEvent);
    }
    
    private void InitNotices()
    {
        // Every notice is first initialised with false, the value the handlers pass when their
        // event's flag is off; the league check then sets the one type that depends on current
        // data.
        foreach (Notice notice in _notices)
        {
            notice.InitNotice(false, false);
        }
        RefreshNotices();
        // RefreshNotices already ends in UpdateNotices, so this starts a second transition
        // coroutine; each one waits on _transitioning before tweening.
        UpdateNotices();
    }

    private void RefreshNotices()
    {
        OnLeagueDataUpdated(null);
    }

    private void UpdateNotices()
    {
        _timedNoticesLeft.Clear();
        _timedNoticesRight.Clear();
        _activeNoticesLeft.Clear();
        _activeNoticesRight.Clear();
        _inactiveNotices.Clear();

        // setLeft carries over between notices. A Left or Right preference forces the side;
        // otherwise a notice takes the side opposite the previous one. For three active notices
        // with neither preference, the first goes right (setLeft starts false), the second left
        // and the third right.
        bool setLeft = false;
        foreach (Notice notice in _notices)
        {
            if (notice.NoticeActive)
            {
                if (notice.Side == Notice.SidePreference.Left)
                {
                    setLeft = true;
                }
                else if (notice.Side == Notice.SidePreference.Right)
                {
                    setLeft = false;
                }

                // Timed and untimed notices share one alternation, so a timed notice that follows
                // an untimed right-side notice goes left.
                if (notice.HasTimer)
                {
                    if (setLeft)
                    {
                        AddNoticeToActiveList(notice, _timedNoticesLeft);
                    }
                    else
                    {
                        AddNoticeToActiveList(notice, _timedNoticesRight);
                    }
                    setLeft = !setLeft;
                }
                else
                {
                    if (setLeft)
                    {
                        AddNoticeToActiveList(notice, _activeNoticesLeft);
                    }
                    else
                    {
                        AddNoticeToActiveList(notice, _activeNoticesRight);
                    }
                    setLeft = !setLeft;
                }
            }
            else
            {
                _inactiveNotices.Add(notice);
            }
        }

        // Sort uses Notice's default comparison, which replaces any front placement made for
        // priority notices in the timed lists; timed notices then follow all untimed ones on their
        // side.
        _timedNoticesLeft.Sort();
        _timedNoticesRight.Sort();
        _activeNoticesLeft.AddRange(_timedNoticesLeft);
        _activeNoticesRight.AddRange(_timedNoticesRight);

        foreach (Notice notice in _inactiveNotices)
        {
            notice.TargetState = Notice.NoticeState.Out;
            notice.TargetParent = null;
        }
        
        SetNoticeTransitionStates(_activeNoticesLeft, _noticeHoldersLeft);
        SetNoticeTransitionStates(_activeNoticesRight, _noticeHoldersRight);

        StartCoroutine(StartNoticeTransitions());
    }

    private void AddNoticeToActiveList(Notice notice, List<Notice> noticeList)
    {
        // Priority notices go to the front; with several, the one added last ends up first.
        if (notice.IsPriorityNotice)
        {
            noticeList.Insert(0, notice);
        }
        else
        {
            noticeList.Add(notice);
        }
    }
    
    private void SetNoticeTransitionStates(List<Notice> notices, RectTransform[] holders)
    {
        // Notice i takes holder i, and notices past the holder count get no slot and are sent out.
        // With three notices and two holders, the third is set to Out with no parent.
        for (int i = 0; i < notices.Count; i++)
        {
            if (i < holders.Length)
            {
                notices[i].TargetState = Notice.NoticeState.In;
                notices[i].TargetParent = holders[i];
            }
            else
            {
                notices[i].TargetState = Notice.NoticeState.Out;
                notices[i].TargetParent = null;
            }
        }
    }

    /// <summary>
    /// Carries the flag that OnInviteFriendsHUDEvent passes to the invite-friends notice.
    /// </summary>
    public class InviteFriendsHUDEvent : GameEvent
    {
        public bool Enable { get; set; }
    }
    public void OnNewMailHUDEvent(NewMailHUDEvent ev)
    {
        foreach (Notice notice in _notices)
        {
            // GetType equality matches only this exact class, not its subclasses.
            if (notice.GetType() == typeof(NewMailNotice))
            {
                notice.InitNotice(ev.Enable, false);
            }
        }
        UpdateNotices();
    }
    
    public void OnInviteFriendsHUDEvent(InviteFriendsHUDEvent ev)
    {
        foreach (Notice notice in _notices)
        {
            if (notice.GetType() == typeof(InviteFriendsNotice))
            {
                notice.InitNotice(ev.Enable, false);
            }
        }
        UpdateNotices();
    }
    
    /// <summary>
    /// The argument is never read, so RefreshNotices can pass null; visibility depends only on
    /// whether a current league exists.
    /// </summary>
    public void OnLeagueDataUpdated(LeagueDataUpdatedEvent ev)
    {
        bool enable = SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague != null;
        foreach (Notice notice in _notices)
        {
            if (notice.GetType() == typeof(EndOFContentNotice))
            {
                notice.InitNotice(enable, false);
            }
        }
        UpdateNotices();
    }
    
    /// <summary>
    /// Carries the flag that OnDailySpinEvent passes to the daily-spin notice.
    /// </summary>
    public class DailySpinHUDEvent : GameEvent
    {
        public bool Enable { get; set; }
    }
    public void OnDailySpinEvent(DailySpinHUDEvent ev)
    {
        foreach (Notice notice in _notices)
        {
            if (notice.GetType() == typeof(DailySpinNotice))
            {
                notice.InitNotice(ev.Enable, false);
            }
        }
        UpdateNotices();
    }
    
    private void OnTransitionComplete()
    {
        foreach (Notice notice in _notices)
        {
            // A notice that is still tweening means the batch is not finished. Returning leaves
            // _transitioning set, and a later tween callback repeats this check. Notices earlier
            // in the array have already had their states settled by then.
            if (LeanTween.isTweening(notice.gameObject))
            {
                return;
            }
            
            if (notice.MyState == Notice.NoticeState.TransitionIn)
            {
                notice.MyState = Notice.NoticeState.In;
            }
            else if (notice.MyState == Notice.NoticeState.TransitionOut)
            {
                notice.MyState = Notice.NoticeState.Out;
            }
        }

        _transitioning = false;
    }

    private IEnumerator StartNoticeTransitions()
    {
        // Waiting here serialises batches, so a layout change made during a running fade is
        // applied only after that fade ends.
        WaitWhile wait = new WaitWhile(() => { return _transitioning == true; });
        yield return wait;
        _transitioning = true;

        foreach (Notice notice in _notices)
        {
            notice.TransitionNotice(_fadeInEase, _fadeOutEase, _fadeDuration, OnTransitionComplete);
        }

        // Called directly so that a batch in which no tween starts still clears _transitioning;
        // while tweens run it returns early and their callbacks finish the job.
        OnTransitionComplete();
    }
}
