/*
 * Keeps one persistent camera that letterboxes or pillarboxes its viewport to a 640x1136 design
 * aspect and moves between scenes placed at fixed world positions. Awake enforces a single
 * instance, sets the viewport and a scale factor, then records scene positions and the starting
 * positions of follow objects. SceneTrans moves the main camera to a scene's position and shifts
 * each follow object with it. It also remembers the previous scene so that BackTrans can return to
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using VelriNex;


public class CameraUtility : MonoBehaviour
{
	public static CameraUtility instance;
	public static float gameScreenWidth = 640.0f;
	public static float gameScreenHeight = 1136.0f;
	public static float resolutionScale = -1.0f;
	private int fixWidth, fixHeight;
	Camera fixedCamera = null;
	bool portrait = true;

	public Dictionary<string, Vector3> scenePos;

	public GameObject[] followObj;
	private string oldScene;
	private Vector3[] followObjPos;

	void Awake()
	{
		// A later copy destroys itself, so the first instance survives scene loads.
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;		
		DontDestroyOnLoad(gameObject);

		fixWidth = Screen.width;
		fixHeight = Screen.height;

		int u_w = portrait ? fixHeight : fixWidth;
		int u_h = portrait ? fixWidth : fixHeight;
		fixedCamera = this.GetComponent<Camera>();

		fixedCamera.rect = calc_aspect(u_w, u_h, out resolutionScale);

		SceneInit();
	}

	/// <summary>
	/// Only Screen's own aspect sets the rect. For example, on 1536x2048 the ratio is
	/// 0.75/0.563≈1.33, which inverts to 0.751, giving width 0.751 and x≈0.124.
	/// </summary>
	Rect calc_aspect(float width, float height, out float res_scale )
	{
		// 640 / 1136
		float sw = gameScreenWidth / gameScreenHeight;
		float rw = ((float)Screen.width) / ((float)Screen.height);
		float sh = rw / sw;

		Rect u_r = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );

		if( 1.0f > sh )
		{
			u_r.x = 0.0f;
			u_r.width = 1.0f;
			u_r.y = (1.0f - sh) / 2.0f;
			u_r.height = sh;

			res_scale = Screen.width / width;
		}
		else
		{
			sh = 1.0f / sh;

			u_r.x = (1.0f - sh) / 2.0f;
			u_r.width = sh;
			u_r.y = 0.0f;
			u_r.height = 1.0f;

			res_scale = Screen.height / height;
		}

		return u_r;
	}

	void SceneInit()
	{
		// Centres the camera on a 640x1136 area whose top-left is the scene origin.
		Vector3 offsetPos = new Vector3(gameScreenWidth / 2.0f, -gameScreenHeight / 2.0f, -15.0f);

		scenePos = new Dictionary<string, Vector3>();
		// Names not listed here make SceneTrans throw KeyNotFoundException.
		scenePos.Add("HomeScene", new Vector3(0.0f, 0.0f, 0.0f) + offsetPos);
		scenePos.Add("ShopScene", new Vector3(1300.0f, -1940.0f, 0.0f) + offsetPos);
		scenePos.Add("HistoryScene", new Vector3(2600.0f, -3880.0f, 0.0f) + offsetPos);
		scenePos.Add("StoryModeScene", new Vector3(3900.0f, -5850.0f, 0.0f) + offsetPos);
		scenePos.Add("LoadingScene", new Vector3(5200.0f, -7820.0f, 0.0f) + offsetPos);

		followObjPos = new Vector3[followObj.Length];
		for (int i = 0; i < followObj.Length; i++)
		{
			if (followObj[i] == null)
			{
				followObjPos[i] = new Vector3(320f, -480f, -14.0f);
			}
			else 
			{
				followObjPos[i] = followObj[i].transform.position;
			}
		}
	}

	public void SceneTrans(string nextScene)
	{
		// Returns early for the current scene, so oldScene keeps the previous scene.
		if (App.sceneName != nextScene)
		{
		oldScene = App.sceneName;
		App.sceneName = nextScene;		
			
		Camera.main.transform.position = scenePos[nextScene];

		for (int i = 0; i < followObj.Length; i++)
		{
			if (followObj[i] == null)
				continue;

			Vector3 objPos = Vector3.zero;
			// Shop example: the camera is at (1620,-2508), and a recorded (400,-500) moves to
			// (1700,-2528).
			objPos.x = scenePos[nextScene].x + followObjPos[i].x - 320f;
			objPos.y = scenePos[nextScene].y + followObjPos[i].y + 480f;
			objPos.z = followObjPos[i].z;
			followObj[i].transform.position = objPos;
		}		
		}
	}

	/// <summary>
	/// Two calls in a row toggle between the last two scenes.
	/// </summary>
	public void BackTrans()
	{
		SceneTrans(oldScene);
	}
}
