/*
 * Draws one coloured beam between two points on a quad whose shader is driven through material
 * properties. Shoot sets textures and colour, stretches the quad from origin to target and starts
 * Blast. Blast wipes the beam in, fades or retracts it, then returns the object to the pool.
 * _blasting blocks further Shoot calls until CleanUp clears it, so each activation fires once.
 */
using System.Collections;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Match.Core;
using UnityEngine;

public class Bolt : MonoBehaviour
{

    /// <summary>
    /// Shoot reads Textures[0] and Textures[1], so at least two entries are needed.
    /// </summary>
    public Texture[] Textures;

    public Color BlueColor;
    public Color GreenColor;
    public Color OrangeColor;
    public Color PurpleColor;
    public Color RedColor;
    public Color YellowColor;
    public Color WhiteColor;

    private Transform _thisTransform;
    private Material _theMat;
    private bool _blasting;
    private float Speed = 1f;
    /// <summary>
    /// Vertical texture offsets in quarter steps, picked at random to flicker the golden beam.
    /// </summary>
    private float[] _offsets = { 0, 0.25f, 0.5f, 0.75f };

    void Awake()
    {
        _thisTransform = GetComponent<Transform>();
        // Renderer.material gives this renderer its own material instance, so property changes
        // here affect only this bolt.
        _theMat = GetComponent<Renderer>().material;
        // Wipe and fade each cover a 0 to 1 range at Speed units per second, so a Speed of 2 takes
        // 0.5 s per phase.
        Speed = Constants.BeamSpeed;
    }

    void OnEnable()
    {
        // Hides the beam and clears _blasting each time the object becomes active; Awake runs
        // before the first OnEnable, so _theMat is already cached.
        CleanUp();
    }

    public void Shoot(Vector3 origin, Vector3 target, BoardPieceColor color)
    {
        if (!_blasting)
        {
            _theMat.SetTexture("_MainTex", Textures[0]);
            _theMat.SetTexture("_ExtraTex", Textures[1]);
            _theMat.mainTextureScale = new Vector2(1f, 1f);
            _theMat.SetInt("_Lightning", 0);
            Color beamColor = GetColor(color);
            _theMat.SetColor("_Color", beamColor);
            _theMat.SetFloat("_Alpha", beamColor.a);

            PositionQuad(origin, target);

            StartCoroutine(Blast(false));
        }
    }

    public void CleanUp()
    {
        _blasting = false;
        _theMat.SetFloat("_WipePos", 0f);
        _theMat.SetFloat("_Alpha", 0f);
    }

    /// <summary>
    /// golden chooses a flicker-and-retract ending instead of a fade; Shoot passes false.
    /// </summary>
    private IEnumerator Blast(bool golden)
    {
        _blasting = true;

        float i = 0f;
        _theMat.SetFloat("_WipePos", 0f);

        // Increase light until beam is complete
        if (golden)
        {
            _theMat.mainTextureOffset = new Vector2(0, _offsets[Random.Range(0, _offsets.Length)]);
        }
        else
        {
            _theMat.mainTextureOffset = Vector2.zero;
        }

        while (i < 1f)
        {
            yield return null;
            // With Speed 2 at 60 fps each frame adds about 0.033, so the wipe takes about 30
            // frames.
            i += Time.deltaTime * Speed;
            _theMat.SetFloat("_WipePos", i);
        }

        // Snaps to exactly 1, since the loop can overshoot by one frame's step.
        i = 1f;
        _theMat.SetFloat("_WipePos", 1f);

        if (!golden)
        {
            while (i > 0f)
            {
                yield return null;
                i -= Time.deltaTime * Speed;
                _theMat.SetFloat("_Alpha", i);
            }
        }
        else
        {
            float time = 0;

            // Flickers the texture offset at random 0 to 0.1 s intervals until the summed waits
            // pass half of IdolExplosionWait.
            while (time <= Constants.IdolExplosionWait * 0.5f)
            {
                float waitTime = Random.Range(0.0f, 0.1f); 
                time += waitTime;
                yield return new WaitForSeconds(waitTime);
                _theMat.mainTextureOffset = new Vector2(0, _offsets[Random.Range(0, _offsets.Length)]);
            }

            while (i > 0f)
            {
                yield return null;
                i -= Time.deltaTime * Speed * 2f;
                _theMat.SetFloat("_WipePos", i);
            }

        }

        // _blasting stays true after returning to the pool; only CleanUp clears it.
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject);
    }
    /// <summary>
    /// Origin (0,0,0) and target (4,0,0) give centre (2,0,0), X scale 4 and no rotation; this lines
    /// up only for a mesh one unit long on X and centred on its pivot.
    /// </summary>
    private void PositionQuad(Vector3 origin, Vector3 target)
    {
        // Get direction vector
        Vector3 dir = target - origin;
        // Get a point in the middle
        Vector3 center = (dir / 2) + origin;
        // Get distance between target and origin
        float dist = Vector3.Distance(origin, target);

        // Position 
        _thisTransform.position = center;
        // Make the correct length
        _thisTransform.localScale = new Vector3(dist, 1f, 1f);
        // Point it at the right angle
        _thisTransform.rotation = Quaternion.FromToRotation(Vector3.right, dir);
    }

    private Color GetColor(BoardPieceColor color)
    {
        // Any colour without a case, such as NoColor, falls back to GreenColor.
        Color c = GreenColor;

        switch (color)
        {
            case BoardPieceColor.Blue:
                c = BlueColor;
                break;
            case BoardPieceColor.Green:
                c = GreenColor;
                break;
            case BoardPieceColor.Orange:
                c = OrangeColor;
                break;
            case BoardPieceColor.Purple:
                c = PurpleColor;
                break;
            case BoardPieceColor.Red:
                c = RedColor;
                break;
            case BoardPieceColor.Yellow:
                c = YellowColor;
                break;
            default:
                c = GreenColor;
                break;
        }
        return c;
    }

}
