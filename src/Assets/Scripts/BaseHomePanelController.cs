/*
 * Base for home-screen panels. It keeps the scene manager passed to init, reads panel animation
 * durations from it, and falls back to 0.5 seconds while no manager is set. It also has helpers to
 * move a RectTransform on one axis and to make Text or Image fully transparent, raises an
 * action-done event, and limits screen autorotation to portrait in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex;
using TaldeDor;
using DG.Tweening;

public class BaseHomePanelController : MonoBehaviour
{


	/// <summary>
	/// Null until init is called, so callers must call init right after instantiating the panel.
	/// </summary>
	private BaseHomeSceneManager _sceneManager = null; 
	protected BaseHomeSceneManager ControllingSceneManager
	{
		get
		{
			return _sceneManager;
		}
	}



	[HideInInspector]
	public float changePanelDuration
	{
		get {
			if (_sceneManager != null) 
			{
				return _sceneManager.changePanelDuration;
			}
			return 0.5f;
		}
	}

	[HideInInspector]
	public float toggleModeDuration
	{
		get
		{
			if (_sceneManager != null) 
			{
				return _sceneManager.toggleModeDuration;
			}
			return 0.5f;
		}
	}


	// MARK: - Init

	// must set this after instantiated
	public virtual void init(BaseHomeSceneManager manager)
	{
		_sceneManager = manager;
	}
	



	// MARK: - Update UI
	protected void setObjectX(GameObject obj, float x)
	{
		// anchoredPosition returns a struct copy, so the value is edited locally and assigned
		// back; setting .x on the property directly would not compile.
		Vector2 anchorPos = obj.GetComponent<RectTransform> ().anchoredPosition;
		anchorPos.x = x;
		obj.GetComponent<RectTransform> ().anchoredPosition = anchorPos;
	}

	protected void setObjectY(GameObject obj, float y)
	{
		Vector2 anchorPos = obj.GetComponent<RectTransform> ().anchoredPosition;
		anchorPos.y = y;
		obj.GetComponent<RectTransform> ().anchoredPosition = anchorPos;
	}

	// MARK: - Event
	public event System.Action onActionDone;
	
	protected void fireOnActionDoneEvent()
	{
		// Without subscribers the event is null, and invoking it would throw.
		if (onActionDone != null) 
		{
			onActionDone ();
		}
	}

	// MARK Override
	protected virtual void Start ()
	{

	}

	protected virtual void Update ()
	{

	}

	public virtual void OnDestroy()
	{

	}

	protected virtual void Awake()
	{
		// Runs on every panel's Awake and allows both portrait orientations while blocking
		// landscape.
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
	}

	public void changeTextToTransparent(Text t)
	{
		Color color = t.color;
		// Only alpha is cleared, so the RGB values are kept for a later fade back in.
		color.a = 0f;
		t.color = color;
	}

	public void changeImageToTransparent(Image i)
	{
		Color color = i.color;
		color.a = 0;
		i.color = color;
	}
}
