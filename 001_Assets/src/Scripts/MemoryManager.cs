/*
 * Keeps one persistent object whose DidReceiveMemoryWarning logs the given message, forces garbage
 * collection, then unloads unused assets.
 */
using UnityEngine;

public class MemoryManager : MonoBehaviour
{
	public static MemoryManager instance = null;

	public void Start () {
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance	= this;
		DontDestroyOnLoad(gameObject);
		gameObject.name = "MemoryManager";
	}
	
	public void DidReceiveMemoryWarning(string message) {
		Debug.Log("" + message);
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

}
