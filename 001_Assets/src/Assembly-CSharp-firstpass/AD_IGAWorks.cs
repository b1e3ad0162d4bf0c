/*
 * Wraps the IGAWorks Android plugin as a single persistent object that starts the plugin and a
 * session in Start, records a first-time-experience event together with a retention key suffixed
 * by updateDate, and ends or restarts the session as the app pauses or resumes.
 */
using UnityEngine;
using VelriNex;
using IgaworksUnityAOS;

public class AD_IGAWorks : MonoBehaviour 
{
	public static AD_IGAWorks instance = null;
	/// <summary>
	/// Set at the end of Start; pause events before then are ignored.
	/// </summary>
	public bool inited = false;
	
	//----------------//
	
	private string updateDate = "0906"; // MMdd
	private string objectName = "AD_IGAWorks";
	
	private string appkeyIOS = "YOUR_APP_KEY";
	private string seckeyIOS = "YOUR_SECRET_KEY";
	
	//----------------//
	
	public void FirstTimeExperience(string key) 
	{
		IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(key);
		// The retention key is the given key, an underscore, then updateDate.
		Retention(key + "_" + updateDate);
	}

	public void Retention(string key) 
	{
		IgaworksUnityPluginAOS.Adbrix.retention(key);
	}

	public void Buy(string key) 
	{
		IgaworksUnityPluginAOS.Adbrix.buy(key);
	}
	
	public void EndSession() 
	{
		IgaworksUnityPluginAOS.Common.endSession();
	}
	
	public void StartSession() 
	{
		IgaworksUnityPluginAOS.Common.startSession();
	}
	
	void Awake()
	{
		// Awake keeps the first instance; later copies are destroyed before Start can reinitialize
		// the plugin.
		if (instance == null)
		{
			instance = this;
			GameObject.DontDestroyOnLoad(gameObject);
		}
		else
		{
			GameObject.Destroy(gameObject);
			return;
		}
		gameObject.name = objectName;
	}

	void Start () 
	{
		IgaworksUnityPluginAOS.InitPlugin();
		IgaworksUnityPluginAOS.Common.startApplication();
		IgaworksUnityPluginAOS.Common.startSession();
		inited = true;
		// Runs after inited is set, so it follows plugin initialization.
		FirstTimeExperience("FirstTimeExperience");
	}

    void OnApplicationPause (bool pauseStatus)
    {
		if (!inited) return;
		
		UnityEngine.Debug.Log("OnApplicationPause > pauseStatus : " + pauseStatus);
		
        if (pauseStatus == true) 
		{
            IgaworksUnityPluginAOS.Common.endSession();
        } 
		else 
		{
            IgaworksUnityPluginAOS.Common.startSession();
        }
    }
}
