/*
 * Moves a character over a PolyNav mesh, turns its pivot toward the direction of travel and feeds
 * its speed to the Animator. It also runs interactions with props chosen through
 * InteractivePropEvent. A move flows MoveCharacter → DelayMove →
 * navAgent.SetDestination(onMoveComplete) → StartLocomotion, and that last loop runs until a
 * completion handler or Stop ends it. The prop handler and MoveCharacter share onMoveComplete and
 * _setupInteraction. Props come from _inventory and are attached under propTransform or
 * altPropTransform. Cached prop renderers let ShowCharacter fade them along with the body, and
 * dialog sequences switch the idle FSM off and back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterMover : MonoBehaviour
{
  public Animator    animator;
  public PolyNavAgent navAgent;
  
  public float walkSpeed = 0.8f;
  public float runSpeed = 3f;
  public Transform chatBubbleAnchor;
  public Transform propTransform;
  public Transform altPropTransform;
  public Transform pivot;
  public PlayMakerFSM idleBehaviorFSM;
  public AnimatedCharacterProp animatedProp;
  public int idleStates;
  [SerializeField]
  private CharacterInventory _inventory;

  [SerializeField]
  private List<Renderer> _renderers = new List<Renderer>();

  /// <summary>
  /// Filled by AttachProp when cacheRenderer is true and emptied by RemoveProps.
  /// </summary>
  private List<Renderer> _propRenderers = new List<Renderer>();

  /// <summary>
  /// Read by DelayMove only after its first yield, so any reassignment made before then is the
  /// delegate the agent actually calls.
  /// </summary>
  private Action<bool> onMoveComplete;
  private Coroutine _locomotionRoutine;
  private Coroutine _delayMoveRoutine;
  private InteractiveProp _activeProp;
  /// <summary>
  /// True only from the prop handler setting it until the MoveCharacter call it makes; while true,
  /// MoveCharacter adds to the existing delegate instead of starting a new one.
  /// </summary>
  private bool _setupInteraction;

  public InteractiveProp ActiveProp { get { return _activeProp; } }
  public bool LockPropInteraction { get; set; }

  private void Awake()
  {
    Events.Instance.AddListener<InteractivePropEvent>(OnInteractivePropEvent);
    Events.Instance.AddListener<DialogSequenceEvent>(OnDialogEvent);
    if (animator == null)
    {
      Debug.LogError("Character mover is missing animator component");
    }
  }

  private void OnDestroy()
  {
    Events.Instance.RemoveListener<InteractivePropEvent>(OnInteractivePropEvent);
    Events.Instance.RemoveListener<DialogSequenceEvent>(OnDialogEvent);
  }
  
  private void OnDisable()
  {
    RemoveProps();
    Stop();
  }

  public void MoveCharacter(Vector3 pos, bool hurry = false, Action<bool> moveCallback = null)
  {
    LeanTween.cancel(gameObject);
    //guard against move if already interacting with prop
    if (_activeProp != null)
    {
      _activeProp.FinishInteraction();
      _activeProp = null;
    }

    //base movement calls are cancelled by prop interaction
    if (!_setupInteraction)
    {
      // A fresh delegate drops callbacks left over from any earlier move; this lambda ignores
      // targetReached.
      onMoveComplete = (targetReached) =>
       {
         //When base movement completed cancel locomotion coroutine
         StopLocomotion();
       };
    }

    // A null moveCallback leaves the delegate unchanged, and OnArrived is added after it, so
    // CharacterArrivedEvent is raised after the caller's callback.
    onMoveComplete += moveCallback;
    onMoveComplete += OnArrived;

    // ShowCharacter(false) sets maxSpeed to 0; this check stops a hidden character from getting
    // its speed back here.
    if(navAgent.maxSpeed > 0)
      navAgent.maxSpeed = hurry ? runSpeed : walkSpeed;
    
    //slight delay to ensure target is the correct position and gets rendered to nav pathfinding mesh
    _delayMoveRoutine = StartCoroutine(DelayMove(pos));
    // Reset here so the flag affects only the single MoveCharacter call the prop handler makes.
    _setupInteraction = false;

  }

  public void SetRandomIdleState()
  {
    // The integer Range excludes its upper bound; with idleStates 3 the blend is 0, 1 or 2.
    animator.SetFloat("idleBlend", UnityEngine.Random.Range(0, idleStates));
  }
  public void SetIdleState(int idle)
  {
    animator.SetFloat("idleBlend", idle);
  }
  private IEnumerator DelayMove(Vector3 position)
  {
    navAgent.Stop();
    //wait for ending frame
    yield return new WaitForEndOfFrame();
    //confirm current animator state to be correct
    // stops unity from flipping if going from anim state to idle by some very specific timing
    while (!animator.GetCurrentAnimatorStateInfo(0).IsTag("Locomotion"))
      yield return null;
    // begin move to position
    navAgent.SetDestination(position, onMoveComplete);
    //begin locomotion even
    StopLocomotion();
    // StopLocomotion runs first so that at most one locomotion loop is active.
    _locomotionRoutine = StartCoroutine(StartLocomotion());
  }

  private void StopLocomotion()
  {
    if (_locomotionRoutine != null)
    {
      StopCoroutine(_locomotionRoutine);
      _locomotionRoutine = null;
    }
  }
  public void Stop()
  {
    navAgent.Stop();

    // Stops the pending move and locomotion coroutines through their stored handles.
    StopLocomotion();
    if (_delayMoveRoutine != null)
    {
      StopCoroutine(_delayMoveRoutine);
      _delayMoveRoutine = null;
    }
  }
  public void OrientCharacter(float degree, float time = 0.5f)
  {
    LeanTween.rotateLocal(pivot.gameObject, new Vector3(0, degree, 0), time);
  }

  public void OrientCharacter(GameObject target, float time = 0.5f)
  {
    Vector2 prop = target.transform.position;
    // Atan2(dx, dy) measures clockwise from +y: a target straight above gives 0 degrees, and one
    // directly to the right gives 90.
    var angle = Mathf.Atan2(prop.x - transform.position.x, prop.y - transform.position.y);
    OrientCharacter(angle * Mathf.Rad2Deg, 1f);
  }

  public void OrientToCamera()
  {
    OrientCharacter(185f);
  }
  
  public void SetDebugAnimation(int debugID)
  {
    animator.SetInteger("debug",debugID);
  }
  /// <summary>
  /// Used to send animation events to animator - calls animator.SetTrigger(trigger)
  /// </summary>
  /// <param name="trigger">Trigger to be sent - ensure trigger exists in the Characters animator</param>
  public void SetAnimationTrigger(string trigger)
  {
    animator.SetTrigger(trigger);
  }
  private void OnArrived(bool characterArrived)
  {
    CharacterArrivedEvent ev = new CharacterArrivedEvent
    {
      characterObject = this.gameObject,
      arrived = characterArrived
    };
    Events.Instance.Raise(ev);
  }

  private void OnInteractivePropEvent(InteractivePropEvent ev)
  {
    // Characters are addressed by GameObject name, so only the character with that name reacts.
    if (ev.characterName == name)
    {
      if (LockPropInteraction)
        return;
      
      if (SingletonObject<QuestManager>.Instance.InQuestSequence)
      {
        return;
      }
      // Choosing the prop that is already active only switches to run speed; the approach is not
      // restarted.
      if (_activeProp == ev.prop)
      {
        navAgent.maxSpeed = runSpeed;
        return;
      }

      // Set before MoveCharacter, which also finishes and clears any previous prop before
      // _activeProp is assigned below.
      _setupInteraction = true;
      MoveCharacter(ev.prop.characterLocator.position);
      _activeProp = ev.prop;
      idleBehaviorFSM.SendEvent("Prop Select");
      // This replaces everything MoveCharacter subscribed, including OnArrived and the caller's
      // callback, so this handler alone runs on arrival.
      onMoveComplete = (targetReached) =>
      {
        StopLocomotion();
        // _activeProp is null if another MoveCharacter call finished the interaction before
        // arrival; in that case the FSM and animator are reset.
        if (!targetReached || _activeProp == null)
        {
          Debug.LogWarning("Invalid Destination");
          idleBehaviorFSM.SendEvent("RESET");
          SetAnimationTrigger("reset");
          return;
        }

        if (_activeProp != null)
        {
          if (_activeProp.characterOrientation != 0)
          {
            OrientCharacter(ev.prop.characterOrientation, 0.25f);
          }
          else
          {
            OrientCharacter(ev.prop.gameObject, 0.25f);
          }

          // Snaps the character onto the locator, correcting y by the agent's centre offset; z
          // becomes 0.
          transform.position =
            new Vector3(_activeProp.characterLocator.position.x,
                        _activeProp.characterLocator.position.y - navAgent.centerOffset.y);
          // Set before Prop Start is sent, so the FSM variable already holds this prop's trigger
          // when that event is handled.
          idleBehaviorFSM.FsmVariables.GetFsmString("animationTrigger").Value = ev.prop.characterTrigger;
          _activeProp.StartInteraction();
          
          if(ev.callback!=null)
            ev.callback();

          idleBehaviorFSM.SendEvent("Prop Start");
        }
      };
    }
  }

  public void RaiseAnimationEvent(string animation)
  {
    CharacterAnimationEvent ev = new CharacterAnimationEvent();
    ev.animationName = animation;
    Events.Instance.Raise(ev);
  }

  /// <summary>
  /// Runs every frame until stopped. It turns the pivot toward the agent's moving direction by at
  /// most rotateSpeed degrees per second (rotateSpeed 360 at 60 fps gives 6 degrees a frame) and
  /// writes currentSpeed to "forward" even when the agent has no path.
  /// </summary>
  IEnumerator StartLocomotion()
  {
    while (true)
    {
      if (navAgent.hasPath)
      {
        float angle = Mathf.Atan2(navAgent.movingDirection.x, navAgent.movingDirection.y) * 180f / Mathf.PI;
        float newAngle = Mathf.MoveTowardsAngle(pivot.localEulerAngles.y, angle, navAgent.rotateSpeed * Time.deltaTime);
        pivot.localEulerAngles = new Vector3(0,newAngle,0);
      }
      animator.SetFloat("forward", navAgent.currentSpeed);

      yield return null;
    }
  }

  public void SetPosition(Vector2 position, float yRotation = 0f)
  {
    navAgent.Stop();
    // The Vector2 converts to a Vector3 with z set to 0.
    this.transform.position = position;
    pivot.transform.localEulerAngles = new Vector3(0,yRotation,0);
  }
  
  public void AttachPropFX(string propName)
  {
    GameObject prop = _inventory.GetPropByName(propName);
    
    GameObject instance = AttachProp(prop, false, false);
    // Once unparented, the effect stays where it spawned; its renderers were not cached, so
    // ShowCharacter does not fade it and RemoveProps does not destroy it.
    instance.transform.parent = null;
  }
  public void AttachProp(string propName)
  {
    GameObject prop = _inventory.GetPropByName(propName);
    
    AttachProp(prop);
  }
  public void AttachPropLeft(string propName)
  {
    GameObject prop = _inventory.GetPropByName(propName);
    
    AttachProp(prop, true);
  }
  public void AttachProp(GameObject prop)
  {
    AttachProp(prop, false);
  }
  public GameObject AttachProp(GameObject prop, bool useAlt, bool cacheRenderer=true)
  {

    // useAlt selects the second attach point, and the instance is placed at that point's local
    // origin with no rotation.
    Transform t = useAlt ? altPropTransform : propTransform;
    GameObject instance = Instantiate(prop,t);
    instance.transform.localPosition = Vector3.zero;
    instance.transform.localEulerAngles = Vector3.zero;
    
    // Only cached renderers take part in ShowCharacter's fade.
    if(cacheRenderer)
      _propRenderers.AddRange(instance.GetComponentsInChildren<Renderer>());
    
    return instance;
  }
  
  public void AttachLeftProp(string propName)
  {
    GameObject prop = _inventory.GetPropByName(propName);
    
    AttachProp(prop, true);
  }
  public void AttachLeftProp(GameObject prop)
  {
    AttachProp(prop, true);
  }

  public void RemoveProps()
  {
    _propRenderers.Clear();
    for (int i = 0; i < propTransform.childCount; i++)
    {
      // Destroy is deferred to the end of the frame, so childCount stays fixed during the loop and
      // every child is visited.
      Destroy(propTransform.GetChild(i).gameObject);
    }
    for (int i = 0; i < altPropTransform.childCount; i++)
    {
      Destroy(altPropTransform.GetChild(i).gameObject);
    }
    
    if (animatedProp != null)
    {
      animatedProp.DisableAnimatedProp();
    }
  }
  
  public void ShowCharacter(bool visible, float duration = 0.5f)
  {
    List<Material> materials = new List<Material>();
    // A maxSpeed of 0 keeps the hidden character still, because MoveCharacter skips setting speed
    // when it is 0.
    navAgent.maxSpeed = visible ? walkSpeed : 0f;
    for (int i = 0; i < _renderers.Count; i++)
    {
      // Renderer.materials returns instanced copies, so the fade changes only this character's
      // materials.
      materials.AddRange(_renderers[i].materials);
    }
    for (int i = 0; i < _propRenderers.Count; i++)
    {
      if (_propRenderers[i] is ParticleSystemRenderer)
      {
        _propRenderers[i].enabled = visible;
        // Particle renderers are toggled rather than faded; the loop moves on to the next prop
        // renderer.
        continue;
      }
      
      materials.AddRange(_propRenderers[i].materials);
    }
    
    // The start alpha comes from the first body material, so _renderers must hold at least one
    // renderer.
    float startAlpha = _renderers[0].materials[0].GetFloat("_Alpha");
    float endAlpha = visible ? 1 : 0;

    LTDescr descr = LeanTween.value(startAlpha, endAlpha, duration);
    descr.setOnUpdate((value) =>
    {
      for (int i = 0; i < materials.Count; i++)
      {
        materials[i].SetFloat("_Alpha", value);
      }
    }); 
    // Sets the exact end value once the tween has finished.
    descr.setOnComplete(()=>
    {
      for (int i = 0; i < materials.Count; i++)
      {
        materials[i].SetFloat("_Alpha", endAlpha);
      }
    });
  }

  private void OnDialogEvent(DialogSequenceEvent ev)
  {
    // The idle FSM is turned off when a dialog starts and back on when it completes.
    if (ev.Type == DialogSequenceEvent.EventType.SequenceStart)
    {
      DisableIdleBehavior();
    }
    else if (ev.Type == DialogSequenceEvent.EventType.SequenceComplete)
    {
      idleBehaviorFSM.enabled = true;
    }
  }
  
  public void DisableIdleBehavior()
  {
    // The Rebind and prop removal run only if the FSM was enabled, so a second call does nothing.
    if (idleBehaviorFSM.enabled)
    {
      // The coroutine disables the FSM right away and calls Stop at the end of the frame, after
      // Rebind and RemoveProps have run.
      StartCoroutine(DisableBehaviorFSM());
      animator.Rebind();
      RemoveProps();
    }
  }
  
  private IEnumerator DisableBehaviorFSM()
  {
    idleBehaviorFSM.enabled = false;
    yield return new WaitForEndOfFrame();
    Stop();
  }
}
