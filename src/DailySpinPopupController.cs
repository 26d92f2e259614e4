/*
 * Runs the daily spin wheel. It shows the spin cost, puts one prize component on each prize slot
 * per reward entry, spins the wheel through animator-driven states, and awards the prize the spin
 * report recorded. Init subscribes to spin-status and prize-claimed events and builds the wheel;
 * OnCancel unsubscribes. Each animator state calls StateBehaviorOnEnter, which sets
 * _currentWheelState, and Update then speeds up, loops or slows the wheel for that state. Pressing
 * stop either opens the store when the balance is short or reports the spin. Only a successful
 * report triggers Stop, which aims the wheel at the recorded reward slot.
 */
using EvtaTix.Constants;
using EvtaTix.Utilities;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailySpinPopupController : PopupController, StorePopupEventHandler
{
	/// <summary>
	/// These mirror the animator state names and are set only in StateBehaviorOnEnter.
	/// </summary>
	private enum WheelState { Idle, Start, Loop, Stop }

	[Header("Daily Spin:")]
	[SerializeField]
	private TextMeshProUGUI _costText;

	[SerializeField]
	private GameObject _coinIcon;

	[SerializeField]
	private Transform[] _prizeTransforms;

	[SerializeField]
	private Button _closeBtn;

	[SerializeField]
	private Button _stopBtn;

	[Header("Wheel:")]
	[SerializeField]
	private RectTransform _wheelTrans;

	[SerializeField]
	private float _maxRotationSpeed;

	[SerializeField]
	private float _minRotationSpeed;

	[SerializeField]
	private float _startDuration;

	[SerializeField]
	private float _stopDuration;

	[SerializeField]
	private int _minStopRotations;

	private WheelState _currentWheelState;
	private float _currentRotationSpeed;
	private float _currentLerpTime;

	/// <summary>
	/// _stopAngleOffset is the total number of degrees to turn during Stop. _currentAngleOffset
	/// counts the degrees RotateWheel has turned.
	/// </summary>
	private float _stopAngleOffset;
	private float _currentAngleOffset;

	private bool _targetAngleReached;
	private int _appliedRewardIdx;
	private Dictionary<string, int> _appliedRewards;

	private List<DailyPrizeComponent> _rewardsComponents = null;
	private List<float> _rewardsZRotation = null;

	private int _currentSpinCost;


	protected override Selectable[] GetPopupInteractableElements()
	{
		return new Selectable[]
		{
			_closeBtn,
			_stopBtn
		};
	}

	public override void Init()
	{
		_rewardsComponents = new List<DailyPrizeComponent>();
		_rewardsZRotation = new List<float>();

		Events.Instance.Raise(new NoticesController.DailySpinHUDEvent
		{
			Enable = false
		});

		Events.Instance.AddListener<DailySpinStatusUpdatedEvent>(OnDailySpinUpdatedEvent, false);
		// Both listeners are removed again in OnCancel.
		Events.Instance.AddListener<ProgressionBonusPopupClosedEvent>(OnPrizeClaimed, false);

		base.Init();

		RefreshWheel();
	}

	public override void OnCancel()
	{
		// The HUD spin notice comes back only when the next available spin is free.
		if (GameManager.Instance.DailySpinManager.GetNextAvailableDailySpinType() == DailySpinType.FREE_SPIN)
		{
			Events.Instance.Raise(new NoticesController.DailySpinHUDEvent
			{
				Enable = true
			});
		}

		Events.Instance.RemoveListener<DailySpinStatusUpdatedEvent>(OnDailySpinUpdatedEvent);
		Events.Instance.RemoveListener<ProgressionBonusPopupClosedEvent>(OnPrizeClaimed);

		base.OnCancel();
	}

	public void OnStop()
	{
		SetInteractablesEnabled(false);

		// The balance is checked against the cost from the last RefreshWheel. The buttons stay
		// disabled until the store popup reports back.
		if (PlayerPersistenceManager.Instance.HardCurrencyBalance < _currentSpinCost)
		{
			StorePopupController p = UIManager.Instance.OpenPopup<StorePopupController>(null, false, true);
			p.Init("lowfunds_dailyspin", this);
		}
		else
		{
			GameManager.Instance.DailySpinManager.ReportDailySpin(OnCurrentSpinReported);
		}
	}

	private void OnCurrentSpinReported(bool success)
	{
		if (!success)
		{
			SetInteractablesEnabled(true);
			GameManager.Instance.OpenNetworkErrorPopup(null);
			return;
		}
		else
		{
			// Stop is triggered only after a successful report, so StateBehaviorOnEnter can read
			// this spin's reward index from Status.
			_animator.SetTrigger("Stop");
		}
	}

	public void OnPrizeClaimed(ProgressionBonusPopupClosedEvent ev)
	{
		RefreshWheel();
	}

	private void OnDailySpinUpdatedEvent(DailySpinStatusUpdatedEvent evt)
	{
		if (GameManager.Instance.DailySpinManager.GetNextAvailableDailySpinType() == DailySpinType.NONE)
		{
			// With no spin left, the popup closes itself.
			OnCancel();
		}
	}

	private void RefreshWheel()
	{
		SpinConfiguration c = GameManager.Instance.DailySpinManager.GetNextAvailableDailySpinConfiguration();
		if (c == null)
		{
			OnCancel();
			return;
		}

		_currentSpinCost = 0;
		// TryGetValue writes 0 when the key is missing, so a configuration with no hard currency
		// cost counts as free and hides the cost display.
		c.Cost.TryGetValue(Constants.HardCurrencyId, out _currentSpinCost);

		if (_currentSpinCost > 0)
		{
			_costText.text = _currentSpinCost.ToString();
			_costText.gameObject.SetActive(true);
			_coinIcon.SetActive(true);
		}
		else
		{
			_costText.gameObject.SetActive(false);
			_coinIcon.SetActive(false);
		}

		// Reset existing reward components
		foreach (DailyPrizeComponent r in _rewardsComponents)
		{
			Destroy(r.gameObject);
		}
		_rewardsComponents.Clear();
		_rewardsZRotation.Clear();

		List<Dictionary<string, int>> rt = c.RewardTable;
		int i = 0;
		// Reward entries map onto _prizeTransforms by index, so the table can't hold more entries
		// than there are slots. Each slot's local z angle is recorded so the wheel can later be
		// aimed at it.
		foreach (Dictionary<string, int> r in rt)
		{
			DailyPrizeComponent dailyPrizeComponent = 
				UIManager.Instance.AddComponent<DailyPrizeComponent>(_prizeTransforms[i].gameObject, false);

			dailyPrizeComponent.Init(r);
			_rewardsComponents.Add(dailyPrizeComponent);
			_rewardsZRotation.Add(_prizeTransforms[i].localEulerAngles.z);
			++i;
		}

		// After a finished spin, the animator goes back to Start so the wheel spins up again for
		// the next spin.
		if (_currentWheelState == WheelState.Stop)
		{
			_animator.SetTrigger("Start");
		}
	}

	public void StorePopupPurchaseCanceled()
	{
		SetInteractablesEnabled(true);
	}

	public void StorePopupPurchaseSucceeded()
	{
		if (PlayerPersistenceManager.Instance.HardCurrencyBalance < _currentSpinCost)
		{
			SetInteractablesEnabled(true);
		}
		else
		{
			OnStop();
		}
	}

	#region UIAnimation
	public override void StateBehaviorOnEnter(string stringValue, AnimatorStateInfo stateInfo)
	{
		switch (stringValue)
		{
			case "Idle":
				_currentWheelState = WheelState.Idle;
				// Idle moves on to Start straight away.
				_animator.SetTrigger("Start");
				break;
			case "Start":
				_currentWheelState = WheelState.Start;
				_currentLerpTime = 0;
				_currentRotationSpeed = 0;
				// The buttons are re-enabled as the wheel starts speeding up, so stop can be
				// pressed during spin-up.
				SetInteractablesEnabled(true);
				break;
			case "Loop":
				_currentWheelState = WheelState.Loop;
				break;
			case "Stop":
				_currentWheelState = WheelState.Stop;
				_appliedRewardIdx = GameManager.Instance.DailySpinManager.Status.LastSpinAppliedRewardsIdx;
				_appliedRewards = GameManager.Instance.DailySpinManager.Status.LastSpinAppliedRewards;
				// The target is the slot angle plus the wheel's current angle; full turns are
				// added only when this is under 360. Example: slot 90 and wheel 200 give 290, and
				// with two minimum rotations that becomes 1010 degrees.
				_stopAngleOffset = _rewardsZRotation[_appliedRewardIdx] + _wheelTrans.eulerAngles.z;
				if (_stopAngleOffset < 360) _stopAngleOffset += _minStopRotations * 360;
				_currentAngleOffset = 0;
				_targetAngleReached = false;

				break;
		}
	}

	private void Update()
	{
		if (_currentWheelState == WheelState.Start)
		{
			_currentLerpTime += Time.deltaTime;

			// The lerp time is capped at _startDuration so t never exceeds 1 while the Loop
			// trigger takes effect.
			if (_currentLerpTime > _startDuration)
			{
				_currentLerpTime = _startDuration;
				_animator.SetTrigger("Loop");
			}

			float t = _currentLerpTime / _startDuration;
			// This is the smoothstep easing: t 0.25 gives 0.15625 and t 0.5 gives 0.5. After the
			// full start time, _currentRotationSpeed equals _maxRotationSpeed, and Loop leaves it
			// there.
			t = t * t * (3f - 2f * t);
			_currentRotationSpeed = Mathf.Lerp(0f, _maxRotationSpeed, t);
			RotateWheel(_currentRotationSpeed);
		}

		if (_currentWheelState == WheelState.Loop)
		{
			RotateWheel(_maxRotationSpeed);
		}

		if (_currentWheelState == WheelState.Stop && !_targetAngleReached)
		{
			// Once the target is passed, the counter is clamped and GivePrize is scheduled one
			// second later. The wheel still turns once more this frame.
			if (_currentAngleOffset > _stopAngleOffset)
			{
				_currentAngleOffset = _stopAngleOffset;
				_targetAngleReached = true;
				Invoke(nameof(GivePrize), 1);
			}

			// Speed falls linearly from the speed held at Stop to _minRotationSpeed. For example,
			// halfway from 20 towards 2 gives 11.
			float lerpTime = _currentAngleOffset / _stopAngleOffset;
			float speed = Mathf.Lerp(_currentRotationSpeed, _minRotationSpeed, lerpTime);

			RotateWheel(speed);
		}
	}

	private void RotateWheel(float val)
	{
		// The step isn't scaled by Time.deltaTime, so all speeds are degrees per frame.
		_wheelTrans.Rotate(0f, 0f, -val);
		_currentAngleOffset += val;
	}
	#endregion

	private void GivePrize()
	{
		// When a ProgressionBonusPopupClosedEvent arrives, OnPrizeClaimed rebuilds the wheel.
		ProgressionBonusPopup progressionBonusPopup = UIManager.Instance.OpenPopup<ProgressionBonusPopup>(null, false, true);
		progressionBonusPopup.Init(_appliedRewards);
	}
}
