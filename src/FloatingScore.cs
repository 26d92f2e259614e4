/*
 * Pops up score text on either a legacy Text or a TextMeshPro label, whichever is assigned, and
 * plays an animation named by the level. Setup runs once, from OnEnable or Init, to pick the label
 * and hide it. Init then starts ShowText and returns how long the popup takes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FloatingScore : MonoBehaviour
{
    [SerializeField]
    private Text _scoreText;

    [SerializeField]
    private TextMeshPro _scoreTMPro;

    [SerializeField]
    private TextMeshPro _overlayTMPro;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private float _clipLength;

    private bool _tmProText;

    private bool _setup;

    private void OnEnable()
    {
        if (!_setup)
        {
            Setup();
        }
    }

    public float Init(string text, int level = 1, float delay = 0)
    {
        if(!_setup)
        {
            Setup();
        }

        StartCoroutine(ShowText(text, level, delay));

        // The returned time leaves out the one-frame wait in ShowText: with a 1.2 clip and a 0.3
        // delay it is 1.5.
        return _clipLength + delay;
    }

    private IEnumerator ShowText(string text, int level, float delay = 0)
    {
        // Waits one frame before anything is shown.
        yield return new WaitForEndOfFrame();

        var skip = false;

        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        if (!skip)
        {
            if (!_tmProText)
            {
                _scoreText.text = text;
                _scoreText.gameObject.SetActive(true);
            }
            else if (_tmProText)
            {
                _scoreTMPro.gameObject.SetActive(true);
                _scoreTMPro.SetText(text);

                // Only level 3 uses the overlay; other levels hide it in case a previous use left
                // it on.
                if(level == 3)
                {
                    _overlayTMPro.gameObject.SetActive(true);
                    _overlayTMPro.SetText(text);
                }
                else
                {
                    _overlayTMPro.gameObject.SetActive(false);
                }
            }

            // The animator needs triggers named LEVEL_1, LEVEL_2 and so on for each level used.
            string triggerName = "LEVEL_" + level.ToString();
            _animator.SetTrigger(triggerName);
        }
    }

    private void Setup()
    {
        // Legacy Text takes priority when both labels are assigned.
        if(_scoreText != null)
        {
            _tmProText = false;
            _scoreText.gameObject.SetActive(false);
        }
        else if(_scoreTMPro != null)
        {
            _tmProText = true;
            _scoreTMPro.gameObject.SetActive(false);
            _overlayTMPro.gameObject.SetActive(false);
        }

        _setup = true;
    }
}
