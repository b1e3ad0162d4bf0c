/*
 * Keeps one persistent instance that clears Img/src.png under persistent data and asks
 * ScreenShotCamera to capture. When the capture reports back, it opens a share popup aligned to
 * the main camera's view.
 */
using UnityEngine;
using System.IO;
using System;
using VelriNex;

public class CaptureScreenShotManager : MonoBehaviour
{
	public static CaptureScreenShotManager instance;

	private const string temporaryScreenshotFilename = "src.png";

	void Start()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void CaptureScreenShot()
	{
		Debug.Log("CaptureScreenShot ()");

		if (!Directory.Exists(Application.persistentDataPath + "/Img"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/Img");
		}
		// Deleting a file that does not exist raises no error.
		File.Delete(Application.persistentDataPath + "/Img/" + temporaryScreenshotFilename);


		ScreenShotCamera.instance.ScreenShot(ShareProcess);		
	}

	static Action<bool> fn = null;

	/// <summary>
	/// The popup is created whatever res reports.
	/// </summary>
	private void ShareProcess(bool res)
	{
		Vector3 camPos = Camera.main.transform.position;
		// This is the top-left of a 640-wide view centred on the camera, at z -10.1.
		Vector3 pos = new Vector3(camPos.x - 320f, camPos.y + 480f, -10.1f);
		GameObject pop = Util.CreatePopup("Prefab/Popup/SharePopup", "SharePopup", null, false);

		if (pop == null)
		{
			return;
		}

		pop.transform.position = pos;
	}
}
