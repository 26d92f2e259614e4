/*
 * Each item moves one object onto the scrim and back: the constructor records the original state,
 * Scrim() changes it and UnScrim() restores it. GameObjectScrimItem changes the object's layer and
 * swaps stencil settings or shaders on its renderers. UICanvasScrimItem and UIRendererScrimItem
 * move the sorting into the "Scrim" sorting layer. When a canvas item had to add a Canvas and
 * GraphicRaycaster, it removes them a frame step later through
 * ScrimController.AddLateUpdateAction.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using EvtaTix.Constants;
using EvtaTix.Utilities;

public abstract class ScrimItem
{
	/// <summary>
	/// Sorting layer name used by the canvas and renderer items; the game object item uses the
	/// layer index passed to its constructor instead.
	/// </summary>
	protected static readonly string _scrimLayerName = "Scrim";

	protected ScrimItem() { }

	public abstract void Scrim();
	public abstract void UnScrim();
}

public class GameObjectScrimItem : ScrimItem
{
	GameObject _gameObject;
	private int _originalLayer;
	private int _scrimLayerMask;
	private Shader _scrimUnlitShader;
	private Shader _scrimParticleShaderAdditive;
	private Shader _scrimParticleShaderAlpha;
	SpriteRenderer _spriteRenderer;
	Material _originalSpriteRendererMaterial;
	MeshRenderer _meshRenderer;
	Material _originalMeshRendererMaterial;
	Renderer _particleRenderer;
	Material _originalParticleRendererMaterial;

	/// <summary>
	/// A sprite or mesh renderer's shared material is saved only when its shader tag "Stencil"
	/// reads "true" (missing tags read "false"). A null saved material later means that renderer is
	/// left untouched. The particle renderer is captured only for objects with the scrim-allowed
	/// tag.
	/// </summary>
	public GameObjectScrimItem(GameObject gameObj, int scrimLayerMask, Shader scrimUnlitShader, Shader scrimParticleShaderAdditive, Shader scrimParticleShaderAlpha)
	{
		_gameObject = gameObj;
		_originalLayer = gameObj.layer;
		_scrimLayerMask = scrimLayerMask;
		_scrimUnlitShader = scrimUnlitShader;
		_scrimParticleShaderAdditive = scrimParticleShaderAdditive;
		_scrimParticleShaderAlpha = scrimParticleShaderAlpha;

		_spriteRenderer = gameObj.GetComponent<SpriteRenderer>();
		if (_spriteRenderer != null && _spriteRenderer.sharedMaterial.GetTag("Stencil", false, "false") == "true")
		{
			_originalSpriteRendererMaterial = _spriteRenderer.sharedMaterial;
		}
		_meshRenderer = gameObj.GetComponent<MeshRenderer>();
		if(_meshRenderer != null && _meshRenderer.sharedMaterial.GetTag("Stencil", false, "false") == "true")
		{
			_originalMeshRendererMaterial = _meshRenderer.sharedMaterial;
		}
		if (gameObj.tag == Constants.GameObjectTagScrimAllowed)
		{
			ParticleSystem ps = gameObj.GetComponent<ParticleSystem>();
			if (ps != null)
			{
				_particleRenderer = ps.GetComponent<Renderer>();
				if(_particleRenderer != null)
				{
					_originalParticleRendererMaterial = _particleRenderer.sharedMaterial;
				}
			}
		}
	}

	/// <summary>
	/// Writing through .material gives the renderer its own material copy, so the shared material
	/// saved in the constructor stays unchanged and UnScrim can restore it by reassigning
	/// sharedMaterial.
	/// </summary>
	public override void Scrim()
	{
		_gameObject.layer = _scrimLayerMask;
		if (_spriteRenderer != null && _originalSpriteRendererMaterial != null)
		{
			// Turning the stencil comparison off lets the sprite draw without being clipped by a
			// stencil mask.
			_spriteRenderer.material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.Disabled);
		}
		if(_meshRenderer != null && _originalMeshRendererMaterial != null)
		{
			if (_gameObject.tag == "Spine")
			{
				// For spine objects
				_meshRenderer.material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.Disabled);
			}
			else
			{
				// For 3D GameCard objects
				_meshRenderer.material.shader = _scrimUnlitShader;
			}
		}
		if(_particleRenderer != null && _originalParticleRendererMaterial != null)
		{
			// The particle shader is picked by name. A name containing "Add" gets the additive
			// scrim shader, and otherwise one containing "Alpha" gets the alpha shader. A name
			// matching neither keeps its own shader.
			if (_originalParticleRendererMaterial.shader.name.Contains("Add"))
			{
				_particleRenderer.material.shader = _scrimParticleShaderAdditive;
			}
			else if (_originalParticleRendererMaterial.shader.name.Contains("Alpha"))
			{
				_particleRenderer.material.shader = _scrimParticleShaderAlpha;
			}
		}
	}

	/// <summary>
	/// Puts back the layer and shared materials captured in the constructor; renderers that were
	/// skipped then are skipped here too.
	/// </summary>
	public override void UnScrim()
	{
		_gameObject.layer = _originalLayer;
		if (_spriteRenderer != null && _originalSpriteRendererMaterial != null)
		{
			_spriteRenderer.sharedMaterial = _originalSpriteRendererMaterial;
		}
		if (_meshRenderer != null && _originalMeshRendererMaterial != null)
		{
			_meshRenderer.sharedMaterial = _originalMeshRendererMaterial;
		}
		if (_particleRenderer != null && _originalParticleRendererMaterial != null)
		{
			_particleRenderer.sharedMaterial = _originalParticleRendererMaterial;
		}
	}
}

public class UICanvasScrimItem : ScrimItem
{
	protected static readonly string _uiLayerName = "UI";

	Canvas _canvas;
	GraphicRaycaster _graphicRaycaster;
	GameObject _gameObject;

	string _originalSortingLayerName;
	int _originalSortingOrder;
	int _scrimmedSortingOrder;
	bool _originalOverrideSorting;
	bool _deleteCanvas;
	bool _lateDestroyEnabled;
	AdditionalCanvasShaderChannels _shaderChannels;
	TextMeshProUGUI[] _TMProComponents;

	public UICanvasScrimItem(Canvas canvas)
	{
		PreserveOriginalCanvasValues(canvas);
	}

	/// <summary>
	/// This constructor also keeps the game object, which Scrim needs to add a canvas when none
	/// exists and UnScrim needs to collect TextMeshPro children.
	/// </summary>
	public UICanvasScrimItem(GameObject gameObject)
	{
		_gameObject = gameObject;
		PreserveOriginalCanvasValues(_gameObject.GetComponent<Canvas>());
	}

	private void PreserveOriginalCanvasValues(Canvas canvas)
	{
		_canvas = canvas;
		if(canvas != null)
		{
			_originalSortingLayerName = canvas.sortingLayerName;
			_originalSortingOrder = canvas.sortingOrder;
			_originalOverrideSorting = canvas.overrideSorting;
			// The original sorting layer's value is folded into the order so canvases keep their
			// relative stacking inside the single scrim layer; e.g. order 5 on a layer with value
			// 2 becomes 205.
			_scrimmedSortingOrder = canvas.sortingOrder + SortingLayer.GetLayerValueFromName(canvas.sortingLayerName) * 100;
			_shaderChannels = canvas.additionalShaderChannels;
		}
	}

	/// <summary>
	/// If UnScrim queued the removal but LateUpdate has not run yet, clearing the flag keeps the
	/// added components. Resetting _deleteCanvas makes a later UnScrim queue the removal again.
	/// </summary>
	public override void Scrim()
	{
		if(_lateDestroyEnabled)
		{
			// If scrim is called after unscrim, and the unscrim has request a game object be destroyed,
			// then keep the game object after all
			_lateDestroyEnabled = false;
			_deleteCanvas = true;
		}

		// With no canvas present, one is added with a GraphicRaycaster so the UI still receives
		// raycasts, and both are marked for removal; the order becomes the UI sorting layer's
		// value times 100.
		if (_canvas == null && _gameObject != null)
		{
			GraphicRaycaster graphicRaycaster = _gameObject.GetComponent<GraphicRaycaster>();
			if (graphicRaycaster != null)
			{
				DebugLog.LogWarning("WARNING: GameObject has a GraphicRaycaster but no canvas!");
				_graphicRaycaster = graphicRaycaster;
			}
			else
			{
				_graphicRaycaster = _gameObject.AddComponent<GraphicRaycaster>();
			}
			_canvas = _gameObject.GetComponent<Canvas>();
			if (_canvas == null)
			{
				_canvas = _gameObject.AddComponent<Canvas>();	
			}
			_scrimmedSortingOrder = SortingLayer.GetLayerValueFromName(_uiLayerName) * 100;
			_deleteCanvas = true;
		}
		if(_canvas != null)
		{
			_canvas.overrideSorting = true;
			_canvas.sortingLayerName = ScrimItem._scrimLayerName;
			_canvas.sortingOrder = _scrimmedSortingOrder;
			_canvas.additionalShaderChannels |= AdditionalCanvasShaderChannels.None;
			
		}
	}

	/// <summary>
	/// Added components are not destroyed here but on the controller's next LateUpdate. TextMeshPro
	/// children are gathered now so they can rebuild their meshes once the canvas is gone. While a
	/// removal is pending, further calls return early.
	/// </summary>
	public override void UnScrim()
	{
		if (_lateDestroyEnabled)
		{
			return;
		}

		if (_deleteCanvas)
		{
			_lateDestroyEnabled = true;
			_TMProComponents = _gameObject.GetComponentsInChildren<TextMeshProUGUI>();
			SingletonGameObject<ScrimController>.Instance.AddLateUpdateAction(LateUpdateAction);
			_deleteCanvas = false;
		}
		else if (_canvas != null)
		{
			_canvas.sortingLayerName = _originalSortingLayerName;
			_canvas.sortingOrder = _originalSortingOrder;
			_canvas.overrideSorting = _originalOverrideSorting;
			_canvas.additionalShaderChannels = _shaderChannels;
		}
	}

	/// <summary>
	/// Invoked once from ScrimController's LateUpdate queue; does nothing if Scrim cancelled the
	/// removal in the meantime.
	/// </summary>
	private void LateUpdateAction()
	{
		if (_lateDestroyEnabled)
		{
			if (_graphicRaycaster != null)
			{
				GameObject.Destroy(_graphicRaycaster);
				_graphicRaycaster = null;
			}
			if (_canvas != null)
			{
				GameObject.Destroy(_canvas);
				_canvas = null;
			}

			// Updates each TMPro component, must be called in each sub object to properly clear the mesh seleciton
			for (int i = 0; i < _TMProComponents.Length; i++)
			{
				if (_TMProComponents[i] != null)
					_TMProComponents[i].ForceMeshUpdate();
			}

			_lateDestroyEnabled = false;
		}
	}
}

/// <summary>
/// Applies the same sorting-order scheme to a plain Renderer; it adds no components and leaves the
/// object's layer alone.
/// </summary>
public class UIRendererScrimItem : ScrimItem
{
	Renderer _renderer;

	string _originalSortingLayerName;
	int _originalSortingOrder;
	int _scrimmedSortingOrder;

	public UIRendererScrimItem(Renderer renderer)
	{
		_renderer = renderer;
		if(renderer != null)
		{
			_originalSortingLayerName = renderer.sortingLayerName;
			_originalSortingOrder = renderer.sortingOrder;
			_scrimmedSortingOrder = renderer.sortingOrder + SortingLayer.GetLayerValueFromName(renderer.sortingLayerName) * 100;
		}
	}

	public override void Scrim()
	{
		if (_renderer != null)
		{
			_renderer.sortingLayerName = ScrimItem._scrimLayerName;
			_renderer.sortingOrder = _scrimmedSortingOrder;
		}
	}

	public override void UnScrim()
	{
		if (_renderer != null)
		{
			_renderer.sortingLayerName = _originalSortingLayerName;
			_renderer.sortingOrder = _originalSortingOrder;		
		}
	}
}
