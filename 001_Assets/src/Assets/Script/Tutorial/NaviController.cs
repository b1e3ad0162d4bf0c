/*
 * When App.naviID is positive, the next frame opens that navigation popup, marks it seen in
 * PlayerPrefs and resets naviID to 0.
 */
using UnityEngine;

using VelriNex;

//App.naviIDの案内ポップアップを一度だけ出す(2:ショップ 3:ストーリー 4:シェア)
public class NaviController : MonoBehaviour
{
	static readonly string[] keys = { "", "", "shop", "story", "share" };

	void Update()
	{
		if( App.naviID <= 0 ) return;

		TutorialController.instance.PopupChange( App.naviID , "navi_popup" );
		PlayerPrefs.SetInt( "looked_tutorial_" + keys[ App.naviID ] + "_popup_complete" , 1 );
		App.naviID = 0;
	}
}
