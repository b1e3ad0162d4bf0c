using UnityEngine;
using System;

/// <summary>
/// Tap Manager 2D.
/// </summary>
public class InputManager2 : MonoBehaviour
{
	/// <summary>
	/// The instance.
	/// </summary>
	public static InputManager2 instance	= null;
	
	/// <summary>
	/// The hit object.
	/// </summary>
	public GameObject obj;

	// private
	private string objectName = "InputManager";
	
	// Event handlers(internal)

	/// <summary>
	/// Raises the button down event.
	/// </summary>
	public Action<GameObject> OnButtonDown;

	/// <summary>
	/// Raises the button up event.
	/// </summary>
	public Action<GameObject> OnButtonUp;

	/// <summary>
	/// Raises the button on event.
	/// </summary>
	public Action<GameObject> OnButtonOn;

	/// <summary>
	/// Raises the button off event.
	/// </summary>
	public Action OnButtonOff;

	//---------------------------------------------------------
	
	void Start()
	{
		// A later copy destroys itself, so the first instance keeps its handlers and its name.
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance		= this;
		gameObject.name = objectName;
	}
	
	void Update()
	{
		// Destroy is deferred, so input is still handled for the rest of this frame.
		if(Application.loadedLevelName != "Start" && 
			Application.loadedLevelName != "Title")
			Destroy(gameObject);

		if(Input.GetMouseButtonDown(0))
		{
			obj = null;

			Ray ray				= Camera.main.ScreenPointToRay(Input.mousePosition);
			Vector3 origin		= ray.origin;
			Vector3 direction	= ray.direction;

			// Rays are 10 units long from the camera.
			RaycastHit2D[] hits = Physics2D.RaycastAll(origin, direction, 10);
			foreach(RaycastHit2D hit in hits)
			{
				if(hit)
				{
					if(obj != null)
					{
						// Keeps the hit with the smallest transform z; on equal z the earlier hit
						// wins.
						if(obj.transform.position.z <= hit.transform.position.z)
							continue;
					}

					obj = hit.collider.gameObject;
				}
			}

			if(obj && OnButtonDown != null)
				OnButtonDown(obj);
		}

		if(Input.GetMouseButton(0))
		{
			if(obj != null && OnButtonOn != null)
				OnButtonOn(obj);
		}
		else
		{
			// Fires every frame while the button is up, not only once on release.
			if(OnButtonOff != null)
				OnButtonOff();
		}

		if(Input.GetMouseButtonUp(0))
		{
			if(obj)
			{
				Ray ray				= Camera.main.ScreenPointToRay(Input.mousePosition);
				Vector3 origin		= ray.origin;
				Vector3 direction	= ray.direction;
				RaycastHit2D[] hits = Physics2D.RaycastAll(origin, direction, 10);
				foreach(RaycastHit2D hit in hits)
				{
					if(hit)
					{
						// Fires only when the release is over the same object that was pressed.
						if(obj == hit.collider.gameObject && OnButtonUp != null)
							OnButtonUp(obj);
					}
				}
				obj	= null;
			}
		}
	}
}
