/*
 * Plays inspector-built tween states on this object: each state flips toggle objects and images,
 * plays particle effects, fires an animator trigger and starts LeanTween move, rotate, scale, size
 * or alpha tweens. Play picks a state and may stop the current one, then StartState sends each
 * TweenStateData to its per-type method, and every one of those ends in SetCommonDescr for delay,
 * ease and callbacks. A coroutine waits until no tween runs on the gameObject, then stops the
 * state, chains to the next index, or stops particles and destroys the object. Stored overrides
 * are written into tween data when a state starts, and a KillTweensEvent ends everything.
 */
using UnityEngine;
using Tween;
using System.Collections;
using System.Linq;
using EvtaTix.Utilities;

namespace Tween
{
	public class TweenController : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer 	_spriteRenderer;
		/// <summary>
		/// Driven by every GUI tween type (MoveGUI, RotateGUI, ScaleGUI, SizeGUI) instead of this
		/// object's Transform.
		/// </summary>
		[SerializeField] private RectTransform		_rectTransform;
		[SerializeField] private TMPro.TextMeshProUGUI 	_setTextComp;
		[SerializeField] private Animator 			_animator;
		/// <summary>
		/// When set, Start plays state index 0.
		/// </summary>
		[SerializeField] private bool 				_playOnStart;
		/// <summary>
		/// When set, no kill listener is registered and OnKillTweenEvent returns early, so even the
		/// cleanup path after DestroyOnComplete leaves the object alive.
		/// </summary>
		[SerializeField] private bool 				_doNotKill;
		/// <summary>
		/// When set, kill events are ignored until some state has started.
		/// </summary>
		[SerializeField] private bool 				_killOnlyIfAlive;
		[SerializeField] private TweenState[] 		_tweenStates;

		/// <summary>
		/// Move override targets; the index names the one state whose move tweens use them (-1 for
		/// none), and the flag makes every state use them.
		/// </summary>
		private LeanTweenPath 						_targetMovePath;
		private Transform 							_targetMoveTrans;
		private Vector3 							_targetMoveVector3;
		private bool 								_overrideAllMoveTweens;
		private int 								_tweenDataMoveOverride = -1;

		private Transform 							_targetRotateTrans;
		private Vector3 							_targetRotateVector3;
		private bool 								_overrideAllRotateTweens;
		private int 								_tweenDataRotateOverride = -1;

		private Transform 							_targetScaleTrans;
		private Vector3 							_targetScaleVector3;
		private bool 								_overrideAllScaleTweens;
		private int 								_tweenDataScaleOverride = -1;

		private System.Action 						_preTweenCallback;
		private System.Action 						_postTweenCallback;
		private System.Action 						_onDestroyCallback;
		private float 								_addDelay;

		/// <summary>
		/// -1 means nothing has played yet; StopState treats it as nothing to stop.
		/// </summary>
		private int 								_currentStateIndex = -1;
		/// <summary>
		/// Grows with the StateFX of every started state and is never cleared; on destruction all
		/// of them are stopped and polled until empty.
		/// </summary>
		private ParticleSystem[] 					_activatedParticleSystems = new ParticleSystem[0];
		private bool _isTweening;
		public bool IsTweening { get { return _isTweening; } }
		/// <summary>
		/// Set on the first state start and never reset.
		/// </summary>
		private bool					_isAlive;

		void Start()
		{
			if(!_doNotKill)
			{
				Events.Instance.AddListener<KillTweensEvent>(OnKillTweenEvent);
			}

			if(_playOnStart)
			{
				Play();	
			}
		}

		void OnDestroy()
		{
			if(!_doNotKill)
			{
				Events.Instance.RemoveListener<KillTweensEvent>(OnKillTweenEvent);
			}
		}

		public void OverrideMoveTarget(LeanTweenPath targetPath = null, Transform targetTrans = null, Vector3 targetVector3 = new Vector3(), string tweenDataToOverride = "")
		{
			_targetMovePath = targetPath;
			_targetMoveTrans = targetTrans;
			_targetMoveVector3 = targetVector3;
			// An unknown name maps to -1, which matches no state, so it overrides nothing. With
			// states Idle and Exit, passing "Exit" stores 1 and only Exit's move tweens retarget.
			_tweenDataMoveOverride = GetTweenState(tweenDataToOverride);

			// Once set, the override-all flag stays true for the component's lifetime; later calls
			// with a name do not clear it.
			if(string.IsNullOrEmpty(tweenDataToOverride))
			{
				_overrideAllMoveTweens = true;
			}
		}

		public void OverrideRotateTarget(Transform targetTrans = null, Vector3 targetVector3 = new Vector3(), string tweenDataToOverride = "")
		{
			_targetRotateTrans = targetTrans;
			_targetRotateVector3 = targetVector3;
			_tweenDataRotateOverride = GetTweenState(tweenDataToOverride);

			if(string.IsNullOrEmpty(tweenDataToOverride))
			{
				_overrideAllRotateTweens = true;
			}
		}

		public void OverrideScaleTarget(Transform targetTrans = null, Vector3 targetVector3 = new Vector3(), string tweenDataToOverride = "")
		{
			_targetScaleTrans = targetTrans;
			_targetScaleVector3 = targetVector3;
			_tweenDataScaleOverride = GetTweenState(tweenDataToOverride);

			if(string.IsNullOrEmpty(tweenDataToOverride))
			{
				_overrideAllScaleTweens = true;
			}
		}

		public void OverrideCallbacks(System.Action preTweenCallback = null, System.Action postTweenCallback = null, System.Action onDestroyCallback = null)
		{
			// Null arguments keep the previously stored callback instead of clearing it.
			if(preTweenCallback != null)
			{
				_preTweenCallback = preTweenCallback;
			}

			if(postTweenCallback != null)
			{
				_postTweenCallback = postTweenCallback;
			}

			if(onDestroyCallback != null)
			{
				_onDestroyCallback = onDestroyCallback;
			}
		}

		/// <summary>
		/// Linear search returning the first state with a matching name, or -1 when none matches.
		/// </summary>
		private int GetTweenState(string state)
		{
			for(int i = 0; i < _tweenStates.Length; ++i)
			{
				if(_tweenStates[i].Name == state)
				{
					return i;
				}
			}

			return -1;
		}

		public void SetTextComponent(string txt)
		{
			if(_setTextComp != null)
			{
				_setTextComp.text = txt;	
			}
		}

		public void Play(string state, bool stopPrevioisState = true, System.Action preTweenCallback = null, System.Action callback = null, System.Action onDestroyCallback = null, float addDelay = 0)
		{
			var state_index = GetTweenState(state);
			Play(state_index, stopPrevioisState, preTweenCallback, callback, onDestroyCallback, addDelay);
		}

		public void Play(int stateIndex = 0, bool stopPrevioisState = true, System.Action preTweenCallback = null, System.Action callback = null, System.Action onDestroyCallback = null, float addDelay = 0)
		{
			// -1 is what an unknown name resolves to; such calls only log a warning.
			if(stateIndex == -1 || stateIndex >= _tweenStates.Length)
			{
				DebugLog.LogWarning(string.Format("Warning: Play called on undefined stateIndex: {0}", stateIndex));
				return;
			}

			// Replaced on every Play, so a chained Play, which passes the default 0, drops any
			// extra delay.
			_addDelay = addDelay;
			if(preTweenCallback != null)
			{
				_preTweenCallback = preTweenCallback;
			}

			if(callback != null)
			{
				_postTweenCallback = callback;
			}

			if(onDestroyCallback != null)
			{
				_onDestroyCallback = onDestroyCallback;
			}

			// Stopping must come before StartState: StopState cancels every LeanTween on the
			// gameObject and would also kill the new state's tweens. Replaying the current index
			// skips the stop, so its toggles flip again and its FX restart.
			if(stopPrevioisState && _currentStateIndex != stateIndex)
			{
				StopState(_currentStateIndex, true);
			}
			StartState(stateIndex);
			_currentStateIndex = stateIndex;
		}

		void StartState(int stateIndex)
		{
			_isAlive = true;
			_isTweening = true;
			TweenState curState = _tweenStates[stateIndex];

			if(_spriteRenderer != null)
			{
				// Added, not assigned, so each start of a state shifts sortingOrder again;
				// StopState does not subtract it.
				_spriteRenderer.sortingOrder += curState.SortOrderOffset;
			}

			if(_animator != null && !string.IsNullOrEmpty(curState.AnimTrigger))
			{
				_animator.SetTrigger(curState.AnimTrigger);
			}

			for(int i = 0; i < curState.ToggleObjects.Length; ++i)
			{
				// Flips relative to the current active state; StopState flips the same objects
				// back.
				curState.ToggleObjects[i].SetActive(!curState.ToggleObjects[i].activeSelf);
			}

			for(int i = 0; i < curState.StateFX.Length; ++i)
			{
				curState.StateFX[i].Play();
			}

			for(int i = 0; i < curState.ToggleImages.Length; ++i)
			{
				curState.ToggleImages[i].enabled = !curState.ToggleImages[i].enabled;
			}

			_activatedParticleSystems = _activatedParticleSystems.Concat(curState.StateFX).ToArray();

			// A state takes the stored overrides when override-all is set or its index equals the
			// stored one; rotate and scale follow the same rule, and SizeGUI shares the scale
			// override.
			bool shouldOverrideMove = false;
			if(_overrideAllMoveTweens || _tweenDataMoveOverride == stateIndex)
			{
				shouldOverrideMove = true;
			}

			bool shouldOverrideRotate = false;
			if(_overrideAllRotateTweens || _tweenDataRotateOverride == stateIndex)
			{
				shouldOverrideRotate = true;
			}

			bool shouldOverrideScale = false;
			if(_overrideAllScaleTweens || _tweenDataScaleOverride == stateIndex)
			{
				shouldOverrideScale = true;
			}

			for(int i = 0; i < curState.TweenData.Length; ++i)
			{
				TweenStateData curTweenData = curState.TweenData[i];

				switch(curTweenData.TweenType)
				{
					case TweenStateData.TweenTypeEnum.Move:
					{
						MoveTween(curTweenData, shouldOverrideMove);
						break;
					}
					case TweenStateData.TweenTypeEnum.Rotate:
					{
						RotateTween(curTweenData, shouldOverrideRotate);
						break;
					}
					case TweenStateData.TweenTypeEnum.Scale:
					{
						ScaleTween(curTweenData, shouldOverrideScale);
						break;
					}
					case TweenStateData.TweenTypeEnum.MoveGUI:
					{
						MoveGUITween(curTweenData, shouldOverrideMove);
						break;
					}
					case TweenStateData.TweenTypeEnum.RotateGUI:
					{
						RotateGUITween(curTweenData, shouldOverrideRotate);
						break;
					}
					case TweenStateData.TweenTypeEnum.ScaleGUI:
					{
						ScaleGUITween(curTweenData, shouldOverrideScale);
						break;
					}
					case TweenStateData.TweenTypeEnum.SizeGUI:
					{
						SizeGUITween(curTweenData, shouldOverrideScale);
						break;
					}
					case TweenStateData.TweenTypeEnum.Alpha:
					{
						AlphaTween(curTweenData);
						break;
					}
				}
			}

			StartCoroutine(OnTweenStateComplete(curState, stateIndex));
		}

		void MoveTween(TweenStateData tsd, bool targetOverride)
		{
			// Overrides are written into the serialized TweenStateData itself, so later plays of
			// this state keep the new target without another override call. Local-space move
			// tweens ignore overrides. A path wins over a transform, which wins over a vector.
			if(targetOverride && !tsd.LocalSpace)
			{
				if(_targetMovePath != null)
				{
					tsd.TargetPath = _targetMovePath;
				}
				else if(_targetMoveTrans != null)
				{
					tsd.TargetTrans = _targetMoveTrans;
					tsd.TargetPath = null;
				}
				else
				{
					tsd.TargetVector3 = _targetMoveVector3;
					tsd.TargetPath = null;
					tsd.TargetTrans = null;
				}
			}

			int moveId;
			Vector3 targetVec3;

			if(tsd.TargetPath != null)
			{
				if(!tsd.LocalSpace)
				{
					// Time.y is the duration in every tween method; Time.x, the delay, is applied
					// in SetCommonDescr.
					moveId = LeanTween.move(gameObject, tsd.TargetPath.vec3, tsd.Time.y).id;
				}
				else
				{
					moveId = LeanTween.moveLocal(gameObject, tsd.TargetPath.vec3, tsd.Time.y).id;
				}
			}
			else if(tsd.TargetTrans != null)
			{
				if(tsd.SetParent)
				{
					// Reparents keeping the world pose, then tweens to Vector3.zero.
					transform.SetParent(tsd.TargetTrans, true);
					moveId = LeanTween.move(gameObject, Vector3.zero, tsd.Time.y).id;
				}
				else
				{
					moveId = LeanTween.move(gameObject, tsd.TargetTrans, tsd.Time.y).id;
				}
			}
			else
			{
				if(!tsd.LocalSpace)
				{
					moveId = LeanTween.move(gameObject, tsd.TargetVector3, tsd.Time.y).id;
				}
				else
				{
					// Local vector targets are offsets scaled by lossyScale and added to the
					// current world position: offset (1,0,0), lossyScale (2,2,2) and position
					// (5,0,0) give a target of (7,0,0).
					targetVec3 = Vector3.Scale(tsd.TargetVector3, transform.lossyScale);
					moveId = LeanTween.move(gameObject, transform.position + targetVec3, tsd.Time.y).id;
				}
			}
			// A null descriptor skips both the start value and the common setup.
			LTDescr descr = LeanTween.descr(moveId);
			if(descr != null)
			{
				if(tsd.UseStart)
				{
					if(tsd.StartTrans != null)
					{
						// Move starts use StartTrans's world position.
						descr.setFrom(tsd.StartTrans.position);
					}
					else
					{
						descr.setFrom(tsd.StartVector3);
					}
				}
				SetCommonDescr(descr, tsd);
			}
			
		}

		void RotateTween(TweenStateData tsd, bool targetOverride)
		{
			if(targetOverride && !tsd.LocalSpace)
			{
				if(_targetRotateTrans != null)
				{
					tsd.TargetTrans = _targetRotateTrans;
				}
				else
				{
					tsd.TargetVector3 = _targetRotateVector3;
					tsd.TargetTrans = null;
				}
			}

			int moveId;

			if(tsd.TargetTrans != null)
			{
				if(tsd.SetParent)
				{
					transform.SetParent(tsd.TargetTrans, true);
					moveId = LeanTween.rotate(gameObject, Vector3.zero, tsd.Time.y).id;
				}
				else
				{
					if(!tsd.LocalSpace)
					{
						// Even the world-space branch reads the target's localEulerAngles, not its
						// world rotation.
						moveId = LeanTween.rotate(gameObject, tsd.TargetTrans.localEulerAngles, tsd.Time.y).id;
					}
					else
					{
						moveId = LeanTween.rotateLocal(gameObject, tsd.TargetTrans.localEulerAngles, tsd.Time.y).id;
					}
				}
				
			}
			else
			{
				if(!tsd.LocalSpace)
				{
					moveId = LeanTween.rotate(gameObject, tsd.TargetVector3, tsd.Time.y).id;
				}
				else
				{
					moveId = LeanTween.rotateLocal(gameObject, tsd.TargetVector3, tsd.Time.y).id;
				}
			}

			LTDescr descr = LeanTween.descr(moveId);
			if(descr != null)
			{
				if(tsd.UseStart)
				{
					if(tsd.StartTrans != null)
					{
						descr.setFrom(tsd.StartTrans.localEulerAngles);
					}
					else
					{
						descr.setFrom(tsd.StartVector3);
					}
				}
				SetCommonDescr(descr, tsd);
			}		
		}

		void ScaleTween(TweenStateData tsd, bool targetOverride)
		{
			// Unlike move and rotate, scale overrides apply whether or not LocalSpace is set.
			if(targetOverride)
			{
				if(_targetScaleTrans != null)
				{
					tsd.TargetTrans = _targetScaleTrans;
				}
				else
				{
					tsd.TargetVector3 = _targetScaleVector3;
					tsd.TargetTrans = null;
				}
			}

			int moveId;
			if(tsd.TargetTrans != null)
			{
				if(tsd.SetParent)
				{
					transform.SetParent(tsd.TargetTrans, true);
					// After reparenting, the tween goes to unit scale.
					moveId = LeanTween.scale(gameObject, Vector3.one, tsd.Time.y).id;
				}
				else
				{	
					moveId = LeanTween.scale(gameObject, tsd.TargetTrans.localScale, tsd.Time.y).id;
				}
			}
			else
			{
				moveId = LeanTween.scale(gameObject, tsd.TargetVector3, tsd.Time.y).id;
			}

			LTDescr descr = LeanTween.descr(moveId);
			if(descr != null)
			{
				if(tsd.UseStart)
				{
					if(tsd.StartTrans != null)
					{
						descr.setFrom(tsd.StartTrans.localScale);
					}
					else
					{
						descr.setFrom(tsd.StartVector3);
					}
				}
				SetCommonDescr(descr, tsd);
			}	
		}

		void MoveGUITween(TweenStateData tsd, bool targetOverride)
		{
			if(targetOverride)
			{
				if(_targetMoveTrans != null)
				{
					tsd.TargetTrans = _targetMoveTrans;
				}
				else
				{
					tsd.TargetVector3 = _targetMoveVector3;
					tsd.TargetTrans = null;
				}
			}

			int moveId;

			if(tsd.TargetTrans != null)
			{
				// A target that is not a RectTransform casts to null here.
				RectTransform tgt = tsd.TargetTrans as RectTransform;
				if(tsd.SetParent)
				{
					_rectTransform.SetParent(tgt, true);
					moveId = LeanTween.move(_rectTransform, Vector2.zero, tsd.Time.y).id;
				}
				else
				{
					// Assigning to Vector2 drops the target's z.
					Vector2 pos = tgt.position;
					// The target's world position is converted into this element's parent's local space
					// before the move.
					pos = _rectTransform.parent.InverseTransformPoint(pos);
					moveId = LeanTween.move(_rectTransform, pos, tsd.Time.y).id;
				}
			}
			else
			{
				moveId = LeanTween.move(_rectTransform, tsd.TargetVector3, tsd.Time.y).id;
			}

			LTDescr descr = LeanTween.descr(moveId);
			if(descr != null)
			{
				if(tsd.UseStart)
				{
					if(tsd.StartTrans != null)
					{
						RectTransform start = tsd.StartTrans as RectTransform;
						// GUI move starts come from the start element's anchoredPosition.
						descr.setFrom(start.anchoredPosition);
					}
					else
					{
						descr.setFrom(tsd.StartVector3);
					}
				}
				SetCommonDescr(descr, tsd);
			}	
		}

		void RotateGUITween(TweenStateData tsd, bool targetOverride)
		{
			if(targetOverride)
			{
				if(_targetRotateTrans != null)
				{
					tsd.TargetTrans = _targetRotateTrans;
				}
				else
				{
					tsd.TargetVector3 = _targetRotateVector3;
					tsd.TargetTrans = null;
				}
			}

			int moveId;
			if(tsd.TargetTrans != null)
			{
				RectTransform tgt = tsd.TargetTrans as RectTransform;
				if(tsd.SetParent)
				{
					_rectTransform.SetParent(tgt, true);
					moveId = LeanTween.rotate(_rectTransform, Vector2.zero, tsd.Time.y).id;
				}
				else
				{	
					// GUI rotation tweens only the z angle, from the target's localEulerAngles or
					// TargetVector3.z; x and y are ignored.
					moveId = LeanTween.rotate(_rectTransform, tgt.localEulerAngles.z, tsd.Time.y).id;
				}
			}
			else
			{
				moveId = LeanTween.rotate(_rectTransform, tsd.TargetVector3.z, tsd.Time.y).id;
			}

			LTDescr descr = LeanTween.descr(moveId);
			if(descr != null)
			{
				if(tsd.UseStart)
				{
					if(tsd.StartTrans != null)
					{
						RectTransform start = tsd.StartTrans as RectTransform;
						descr.setFrom(start.localEulerAngles.z);
					}
					else
					{
						descr.setFrom(tsd.StartVector3.z);
					}
				}
				SetCommonDescr(descr, tsd);
			}	
		}

		void ScaleGUITween(TweenStateData tsd, bool targetOverride)
		{	
			if(targetOverride)
			{
				if(_targetScaleTrans != null)
				{
					tsd.TargetTrans = _targetScaleTrans;
				}
				else
				{
					tsd.TargetVector3 = _targetScaleVector3;
					tsd.TargetTrans = null;
				}
			}

			int moveId;
			if(tsd.TargetTrans != null)
			{
				RectTransform tgt = tsd.TargetTrans as RectTransform;
				if(tsd.SetParent)
				{
					_rectTransform.SetParent(tgt, true);
					moveId = LeanTween.scale(_rectTransform, Vector2.one, tsd.Time.y).id;
				}
				else
				{	
					moveId = LeanTween.scale(_rectTransform, tgt.localScale, tsd.Time.y).id;
				}
			}
			else
			{
				moveId = LeanTween.scale(_rectTransform, tsd.TargetVector3, tsd.Time.y).id;
			}

			LTDescr descr = LeanTween.descr(moveId);
			if(descr != null)
			{
				if(tsd.UseStart)
				{
					if(tsd.StartTrans != null)
					{
						RectTransform start = tsd.StartTrans as RectTransform;
						descr.setFrom(start.localScale);
					}
					else
					{
						descr.setFrom(tsd.StartVector3);
					}
				}
				SetCommonDescr(descr, tsd);
			}	
		}

		void SizeGUITween(TweenStateData tsd, bool targetOverride)
		{
			if(targetOverride)
			{
				if(_targetScaleTrans != null)
				{
					tsd.TargetTrans = _targetScaleTrans;
				}
				else
				{
					tsd.TargetVector3 = _targetScaleVector3;
					tsd.TargetTrans = null;
				}
			}

			int moveId;
			if(tsd.TargetTrans != null)
			{
				RectTransform tgt = tsd.TargetTrans as RectTransform;

				// Size tweens sizeDelta; converting TargetVector3 to the size drops its z.
				moveId = LeanTween.size(_rectTransform, tgt.sizeDelta, tsd.Time.y).id;
			}
			else
			{
				moveId = LeanTween.size(_rectTransform, tsd.TargetVector3, tsd.Time.y).id;
			}

			LTDescr descr = LeanTween.descr(moveId);
			if(descr != null)
			{
				if(tsd.UseStart)
				{
					if(tsd.StartTrans != null)
					{
						RectTransform start = tsd.StartTrans as RectTransform;
						descr.setFrom(start.sizeDelta);
					}
					else
					{
						descr.setFrom(tsd.StartVector3);
					}
				}
				SetCommonDescr(descr, tsd);
			}	
		}

		void AlphaTween(TweenStateData tsd)
		{
			int moveId;
			if(tsd.TweenCanvasGroup != null)
			{
				// Alpha uses only the x component of TargetVector3 and StartVector3; a
				// CanvasGroup, when set, is tweened instead of the gameObject.
				moveId = LeanTween.alphaCanvas(tsd.TweenCanvasGroup, tsd.TargetVector3.x, tsd.Time.y).id;
			}
			else
			{
				moveId = LeanTween.alpha(gameObject, tsd.TargetVector3.x, tsd.Time.y).id;
			}

			LTDescr descr = LeanTween.descr(moveId);
			if(descr != null)
			{
				if(tsd.UseStart)
				{
					descr.setFrom(tsd.StartVector3.x);
				}
				SetCommonDescr(descr, tsd);
			}	
		}

		private void SetCommonDescr(LTDescr descr, TweenStateData tsd)
		{
			// Delay is Time.x plus the per-Play extra: Time (0.5, 1) with addDelay 0.25 waits 0.75
			// seconds, then runs for 1 second.
			descr.setDelay((tsd.Time.x + _addDelay));

			if(tsd.EaseType == LeanTweenType.animationCurve)
			{
				descr.setEase(tsd.AnimCurve);
			}
			else if(tsd.EaseType == LeanTweenType.easeInBack || 
					tsd.EaseType == LeanTweenType.easeInElastic ||
					tsd.EaseType == LeanTweenType.easeInOutElastic || 
					tsd.EaseType == LeanTweenType.easeOutBack ||
					tsd.EaseType == LeanTweenType.easeOutElastic ||
					tsd.EaseType == LeanTweenType.easeInOutBack)
			{
				descr.setEase(tsd.EaseType);

				// Overshoot is applied only when nonzero, so 0 keeps LeanTween's default
				// overshoot.
				if(tsd.Overshoot != 0)
				{
					descr.setOvershoot(tsd.Overshoot);
				}
			}
			else if(tsd.EaseType == LeanTweenType.pingPong)
			{
				descr.setEase(tsd.EaseType);
				// LoopCount is read only for the pingPong ease.
				descr.setLoopPingPong(tsd.LoopCount);
			}
			else if(tsd.EaseType != LeanTweenType.notUsed)
			{
				// notUsed makes no setEase call, leaving the descriptor's default ease.
				descr.setEase(tsd.EaseType);
			}
			

			if(_preTweenCallback != null && tsd.PreTweenCallback)
			{
				// Scheduled by method name at the same delay as the tween, once per flagged
				// TweenStateData, so two flagged entries call it twice; renaming
				// CallPreTweenCallback breaks this string.
				Invoke("CallPreTweenCallback", tsd.Time.x + _addDelay);
			}

			if(_postTweenCallback != null && tsd.PostTweenCallback)
			{
				// Each flagged entry sets its own onComplete, so the post callback runs once per
				// flagged tween as it finishes.
				descr.setOnComplete(_postTweenCallback);
			}
		}

		void CallPreTweenCallback()
		{
			_preTweenCallback();
		}

		private void StopState(int stateIndex, bool stopCoroutines = false)
		{
			if(stateIndex == -1)
			{
				return;
			}

			TweenState curState = _tweenStates[stateIndex];

			StopState(curState, stopCoroutines);
		}

		//The method to stop and clean up _currentStateIndex TweenState
		private void StopState(TweenState tweenState, bool stopCoroutines = false)
		{
			if(stopCoroutines)
			{
				//if stopCoroutines is false, possibility of orphaning the IEnumertor call to OnTweenStateComplete
				StopAllCoroutines();
			}

			// Cancels every tween on the gameObject, not only those this state started.
			LeanTween.cancel(gameObject);
			_isTweening = false;

			for(int i = 0; i < tweenState.StateFX.Length; ++i)
			{
				tweenState.StateFX[i].Stop();
			}

			for(int i = 0; i < tweenState.ToggleObjects.Length; ++i)
			{
				// Flipping a second time reverses the flips StartState made.
				tweenState.ToggleObjects[i].SetActive(!tweenState.ToggleObjects[i].activeSelf);
			}

			for(int i = 0; i < tweenState.ToggleImages.Length; ++i)
			{
				tweenState.ToggleImages[i].enabled = !tweenState.ToggleImages[i].enabled;
			}
		}

		protected IEnumerator OnTweenStateComplete(TweenState currentTweenState, int currentStateIndex)
		{
			//Check if TweenState is completed
			while(LeanTween.isTweening(gameObject))
			{
				// Polls once per frame until no tween remains on the gameObject.
				yield return null;
			}

			//Stop the previous state fx and turn off toggles
			if(currentTweenState.StopOnComplete)
			{
				// Without StopOnComplete the state's toggles and FX stay as they are when it
				// chains or ends.
				StopState(currentTweenState);
			}

			//Play next state if one exists
			if(currentTweenState.PlayNextState && currentStateIndex + 1 < _tweenStates.Length)
			{
				// Chains with false, so the finished state is not stopped again. PlayNextState on
				// the last state falls through to the DestroyOnComplete check.
				Play(currentStateIndex+1, false);
			}
			//Destroy if no further states exist
			else if(currentTweenState.DestroyOnComplete)
			{
				for(int i = 0; i < _activatedParticleSystems.Length; ++i)
				{
					// Stops emission; particles already alive keep going and are waited for in
					// CleanStates.
					_activatedParticleSystems[i].Stop();
				}

				StartCoroutine( CleanStates(currentTweenState.DontWaitForParticles));

			}
		}

		IEnumerator CleanStates(bool dontWaitForParticles)
		{
			if(dontWaitForParticles)
			{
				// Fires the destroy callback at once and clears the field, so the later invocation
				// after the wait has nothing to run.
				_onDestroyCallback.SafeInvoke();
				_onDestroyCallback = null;
			}

			bool particlesActive = true;
			// Checked once per frame, and it yields at least one frame even with no particles; it
			// ends when every accumulated system reports zero particles.
			while(particlesActive)
			{
				particlesActive = false;
				for(int i = 0; i < _activatedParticleSystems.Length; ++i)
				{
					if(_activatedParticleSystems[i].particleCount > 0)
					{
						particlesActive = true;
					}
				}
				yield return null;
			}

			_onDestroyCallback.SafeInvoke();
			_onDestroyCallback = null;
            // Reuses the kill handler with a null event to deactivate and destroy; with _doNotKill
            // set it returns early and the object stays.
            OnKillTweenEvent(null);
		}

		void OnKillTweenEvent(KillTweensEvent evt)
		{
			if(_doNotKill)
			{
				return;
			}

			if(_killOnlyIfAlive && !_isAlive)
			{
				return;
			}
			// Also ends any pending completion or cleanup coroutine.
			StopAllCoroutines();

			if(LeanTween.isTweening(gameObject))
			{
				LeanTween.cancel(gameObject);
			}
            // Deactivation hides the object at once; Unity defers the destroy to the end of the
            // frame.
            gameObject.SetActive(false);
			DestroyObject(gameObject);
		}

	}

	/// <summary>
	/// Broadcast through Events, it reaches every controller registered in Start and kills each one
	/// that passes the _doNotKill and _killOnlyIfAlive checks.
	/// </summary>
	public class KillTweensEvent : GameEvent
	{

	}

	/// <summary>
	/// One entry of the inspector list; its array index is the number Play takes and chaining
	/// advances by one.
	/// </summary>
	[System.Serializable]
	public class TweenState
	{
		public string Name;

		public int SortOrderOffset;
		public string AnimTrigger;

		/// <summary>
		/// Flipped on start and flipped back by StopState.
		/// </summary>
		[Space]
		public GameObject[] ToggleObjects;

		[Space]
		public ParticleSystem[] StateFX;
		
		[Space]
		public UnityEngine.UI.Image[] ToggleImages;
	
		[Space]
		public TweenStateData[] TweenData;

		/// <summary>
		/// After its tweens end, the state may stop itself, then chain to the next index if
		/// PlayNextState is set and one exists, otherwise destroy the object if DestroyOnComplete
		/// is set.
		/// </summary>
		[Header("On Complete:")]
		public bool StopOnComplete;
		public bool DestroyOnComplete;
		/// <summary>
		/// When set, the destroy callback fires before waiting for particles to drain.
		/// </summary>
		public bool DontWaitForParticles;
		public bool PlayNextState;
		
		public TweenState()
		{
			
		}
	}

	[System.Serializable]
	public class TweenStateData
	{
		public enum TweenTypeEnum {Move, Rotate, Scale, MoveGUI, RotateGUI, ScaleGUI, SizeGUI, Alpha};
		/// <summary>
		/// Selects which per-type method StartState calls for this entry.
		/// </summary>
		public TweenTypeEnum TweenType;
		public string Note;


		public bool PreTweenCallback;

		/// <summary>
		/// When set, the tween starts from StartTrans if assigned, otherwise from StartVector3.
		/// </summary>
		[Space]
		public bool UseStart;
		public Transform StartTrans;
		public Vector3 StartVector3;

		/// <summary>
		/// For move and rotate, makes the tween local and blocks overrides; a local move treats
		/// TargetVector3 as a scaled offset.
		/// </summary>
		[Space]
		public bool LocalSpace;
		public LeanTweenPath TargetPath;
		public Transform TargetTrans;
		/// <summary>
		/// With a target transform, reparents to it and tweens to zero position, zero rotation or
		/// unit scale; SizeGUI and Alpha ignore it.
		/// </summary>
		public bool SetParent;
		public CanvasGroup TweenCanvasGroup;
		public Vector3 TargetVector3;
		

		public LeanTweenType EaseType = LeanTweenType.linear;
		public AnimationCurve AnimCurve = AnimationCurve.Linear(0, 0, 1, 1);
		public int LoopCount;
		/// <summary>
		/// Used only by the back and elastic eases.
		/// </summary>
		public float Overshoot;
		/// <summary>
		/// x is the delay before the tween, y its duration, both in seconds.
		/// </summary>
		public Vector2 Time;

		public bool PostTweenCallback;
	}
}
