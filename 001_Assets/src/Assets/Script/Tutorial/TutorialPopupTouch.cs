/*
 * A touch destroys the parent object, which closes the whole popup.
 */
using UnityEngine;

//チュートリアル/ナビのポップアップ(bg_popup)はタップで閉じる
public class TutorialPopupTouch : MonoBehaviour
{
	void OnTouch()
	{
		Destroy( this.transform.parent.gameObject );
	}
}
