/*
 * Handles a click by creating the NaviPopup prefab as an object named TutorialPopup.
 */
using UnityEngine;
using VelriNex;

public class ButtonNavi : MonoBehaviour {
	public void OnClick(){
		Util.CreateGameObject( "Prefab/Popup/NaviPopup", "TutorialPopup", null );
	}
}
