/*
 * Pauses by setting Time.timeScale to 0 and restores the saved scale on Resume; repeat calls are
 * ignored so the saved value survives.
 */
using UnityEngine;

//Time.timeScaleを止めて、元に戻す
public class TimePauser
{
	float timeScale = 1f;
	bool isPause = false;

	public TimePauser( GameObject[] ignore )
	{
	}

	public void Pause()
	{
		if( isPause )
		{
			return;
		}
		isPause = true;
		timeScale = Time.timeScale;
		Time.timeScale = 0f;
	}

	public void Resume()
	{
		if( !isPause )
		{
			return;
		}
		isPause = false;
		Time.timeScale = timeScale;
	}
}
