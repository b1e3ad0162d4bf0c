/*
 * Notices the frame App.isEffectAnim turns off while isTutorial[8] is set and isTutorial[9] is
 * not, then calls SPAttackEnd once no popup or story is running.
 */
using UnityEngine;

using VelriNex;

//チュートリアルのSP攻撃演出が終わったら、ポップアップが閉じてからTutorialControllerへ知らせる
public class TutorialSPAttackEnd : MonoBehaviour
{
	bool isAnim;
	bool isEnd;

	void Update()
	{
		if( isAnim && !App.isEffectAnim && App.isTutorial[ 8 ] && !App.isTutorial[ 9 ] )
		{
			isEnd = true;
		}
		isAnim = App.isEffectAnim;

		if( isEnd && App.nowPopupObj == null && !App.isStoryModeAnim )
		{
			isEnd = false;
			TutorialController.instance.SPAttackEnd();
		}
	}
}
