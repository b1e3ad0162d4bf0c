/*
 * Saves a screenshot to persistentDataPath/Img/src.png and calls back with whether the file
 * appeared within 30 frames; instance is the component that most recently ran Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

//画面を persistentDataPath/Img/src.png に保存してから呼び返す
public class ScreenShotCamera : MonoBehaviour
{
	public static ScreenShotCamera instance;

	const int WAIT_FRAME_MAX = 30;

	void Awake()
	{
		instance = this;
	}

	public void ScreenShot( Action<bool> callback )
	{
		StartCoroutine( Capture( callback ) );
	}

	IEnumerator Capture( Action<bool> callback )
	{
		string path = Application.persistentDataPath + "/Img/src.png";
		// Removing the old file keeps a previous capture from counting as success.
		File.Delete( path );
		Application.CaptureScreenshot( path );

		//書き込みはフレームの終わりなので、ファイルができるまで待つ
		for( int i = 0 ; i < WAIT_FRAME_MAX && !File.Exists( path ) ; i++ )
		{
			yield return null;
		}
		callback( File.Exists( path ) );
	}
}
