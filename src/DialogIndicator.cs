/*
 * Keeps an image over a world-space anchor on the canvas. Init pops the image in, and Close
 * shrinks it out and destroys the object when the tween ends. Init also subscribes to popup
 * events, so opening a chat-bubble popup closes the indicator. OnDestroy removes that
 * subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogIndicator : ComponentController
{
    [SerializeField]
    private Image _image;

    private Transform _target;

    public void Init(Transform anchorTransform)
    {
        _target = anchorTransform;

        _image.transform.localScale = Vector3.zero;
        LeanTween.scale(_image.gameObject, Vector3.one, 0.5f).setEaseOutBack();
        _image.CrossFadeAlpha(1.0f, 0.5f, false);

        Events.Instance.AddListener<PopupEvent>(OnPopupEvent);
    }

    void OnDestroy()
    {
        Events.Instance.RemoveListener<PopupEvent>(OnPopupEvent);
    }

    void Update()
    {
        // Until Init sets the target, the position is left alone.
        if (_target != null)
        {
            transform.position = SingletonGameObject<GameCanvas>.Instance.WorldToCanvasPosition(_target.position);
        }
    }

    public void Close()
    {
        _image.CrossFadeAlpha(0.0f, 0.25f, false);
        LeanTween.scale(_image.gameObject, Vector3.zero, 0.35f)
            .setEaseInBack()
            .setOnComplete(delegate
            {
                Destroy(gameObject);
            });
    }

    #region Event Handling

    private void OnPopupEvent(PopupEvent ev)
    {
        if (ev.PopupController is ChatBubblePopupController)
        {
            Close();
        }
    }

    #endregion
}
