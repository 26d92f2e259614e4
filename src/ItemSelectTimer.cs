/*
 * Shows a radial fill at a screen position that fills over about one second, then fades out and
 * destroys itself. An ItemSelectTimerEvent with enabled set to false destroys it early. The
 * listener added in Init is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ItemSelectTimerEvent : GameEvent
{
    public bool enabled;
}

public class ItemSelectTimer : ComponentController
{
    [SerializeField]
    private Image _image;
    [SerializeField]
    private RectTransform _rectTransform;

    public void Init(Vector2 position)
    {
        transform.position = SingletonGameObject<GameCanvas>.Instance.ScreenToCanvasPosition(position);

        _image.fillAmount = 0.0f;
        StartCoroutine(FillTimer());

        Events.Instance.AddListener<ItemSelectTimerEvent>(OnTimerEvent);
    }

    void OnDestroy()
    {
        Events.Instance.RemoveListener<ItemSelectTimerEvent>(OnTimerEvent);
    }

    private void OnTimerEvent(ItemSelectTimerEvent ev)
    {
        if (!ev.enabled)
        {
            StopCoroutine(FillTimer());
            Destroy(gameObject);
        }
    }

    private IEnumerator FillTimer()
    {
        while (_image.fillAmount < 1.0f)
        {
            // Adds the elapsed seconds each frame, so fillAmount goes from 0 to 1 in roughly one
            // second of frames.
            _image.fillAmount += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        _image.CrossFadeAlpha(0.0f, 0.25f, false);

        yield return new WaitForSeconds(0.25f);

        _image.enabled = false;
        Destroy(gameObject);
    }
}
