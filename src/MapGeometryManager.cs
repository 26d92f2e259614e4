/*
 * A scene singleton that exposes the map's cameras, input controller, iso controller, overlay and
 * PolyNav2D. These are assigned in the inspector and served through read-only properties. It also
 * tracks interactive props in two lists, available and occupied. OccupyProp and FreeProp move a
 * prop between the lists. GetRandomAvailableProp picks one available prop, at random, from those
 * tied to a given active character name.
 */
using System.Collections.Generic;
using EvtaTix.Constants;
using UnityEngine;

public class MapGeometryManager : SingletonGameObject<MapGeometryManager>
{
    public MapCamera MapCamera
    {
        get
        {
            return _mapCamera;
        }
    }

    public MapCinematicCamera CinematicCamera
    {
        get
        {
            return _cinematicCamera;
        }
    }

    public GameObject CameraTarget
    {
        get
        {
            return _cameraTarget;
        }
    }

    public GameObject CameraGroup
    {
        get
        {
            return _cameraGroup;
        }
    }

    public Map2DInputController InputController
    {
        get
        {
            return _inputController;
        }
    }

    public IsoMapController IsoSectrController
    {
        get
        {
            return _isoSectrController;
        }
    }

    public MapBackgroundOverlay MapOverlay
    {
        get
        {
            return _mapOverlay;
        }
    }

    public PolyNav2D PolyNav
    {
        get
        {
            return _polyNav;
        }
    }

    public void RemoveAvailableProp(InteractiveProp propToRemove)
    {
        this._availableProps.Remove(propToRemove);
    }

    public void RemoveOccupiedProp(InteractiveProp propToRemove)
    {
        this._occupiedProps.Remove(propToRemove);
    }

    public void AddAvailableProp(InteractiveProp propToAdd)
    {
        this._availableProps.Add(propToAdd);
    }

    /// <summary>
    /// Add runs even when Remove finds nothing, so a prop that was never available still becomes
    /// occupied. Because List.Add keeps duplicates, occupying a prop twice leaves it in the list
    /// twice.
    /// </summary>
    public void OccupyProp(InteractiveProp prop)
    {
        this._availableProps.Remove(prop);
        this._occupiedProps.Add(prop);
    }

    /// <summary>
    /// This mirrors OccupyProp. The prop is added to the available list whether or not it was
    /// occupied.
    /// </summary>
    public void FreeProp(InteractiveProp prop)
    {
        this._occupiedProps.Remove(prop);
        this._availableProps.Add(prop);
    }

    /// <summary>
    /// Returns the live list and not a copy, so a caller that edits it changes the manager's state.
    /// </summary>
    public List<InteractiveProp> GetAvailableProps()
    {
        return this._availableProps;
    }

    /// <summary>
    /// A prop matches when any entry in its characters resolves, through CharacterManager, to an
    /// active character with this name. The break stops a prop that matches twice from being added
    /// twice. Props with null characters never match, and with no match the result is null.
    /// </summary>
    public InteractiveProp GetRandomAvailableProp(string characterName)
    {
        List<InteractiveProp> matchingProps = new List<InteractiveProp>();
        foreach (InteractiveProp interactiveProp in this._availableProps)
        {
            if (interactiveProp.characters != null)
            {
                foreach (Characters c in interactiveProp.characters)
                {
                    string name = SingletonGameObject<CharacterManager>.Instance.GetActiveCharacter(c).name;
                    if (name == characterName)
                    {
                        matchingProps.Add(interactiveProp);
                        break;
                    }
                }
            }
        }
        InteractiveProp result = null;
        if (matchingProps.Count > 0)
        {
            // The int overload of Random.Range excludes its maximum, so with 3 matches the index
            // is 0, 1 or 2, each equally likely.
            int index = UnityEngine.Random.Range(0, matchingProps.Count);
            result = matchingProps[index];
        }
        return result;
    }

    [SerializeField]
    private MapCamera _mapCamera;

    [SerializeField]
    private MapCinematicCamera _cinematicCamera;

    [SerializeField]
    private GameObject _cameraTarget;

    [SerializeField]
    private GameObject _cameraGroup;

    [SerializeField]
    private Map2DInputController _inputController;

    [SerializeField]
    private IsoMapController _isoSectrController;

    [SerializeField]
    private MapBackgroundOverlay _mapOverlay;

    [SerializeField]
    private PolyNav2D _polyNav;

    public WaypointManager waypointManager;

    public List<InteractiveProp> interactiveProps = new List<InteractiveProp>();

    /// <summary>
    /// Props that can be claimed. OccupyProp takes them out of this list and FreeProp puts them
    /// back.
    /// </summary>
    private List<InteractiveProp> _availableProps = new List<InteractiveProp>();

    /// <summary>
    /// Props that are claimed. FreeProp and RemoveOccupiedProp take them out of this list.
    /// </summary>
    private List<InteractiveProp> _occupiedProps = new List<InteractiveProp>();
}
