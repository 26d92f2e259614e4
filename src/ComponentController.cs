/*
 * Abstract base for UI components built on InteractableUIElement. It gives them a parameterless
 * Init and hooks for orientation changes and for animator state enter, update, end and exit. Each
 * hook is an empty virtual method, so a subclass overrides only the ones it needs.
 */
using EvtaTix.UI;
using UnityEngine;

public abstract class ComponentController : InteractableUIElement {
    public virtual void Init(){

    }

    protected virtual void OnOrientationChanged( UIOrientationChangedEvent ev ) {

    }

    public virtual void StateBehaviorOnEnter( string stringValue, AnimatorStateInfo stateInfo ) {

    }

    public virtual void StateBehaviorOnUpdate( string stringValue, AnimatorStateInfo stateInfo ) {

    }

    public virtual void StateBehaviorOnEnd( string stringValue, AnimatorStateInfo stateInfo ) {

    }

    public virtual void StateBehaviorOnExit( string stringValue, AnimatorStateInfo stateInfo ) {

    }
}
