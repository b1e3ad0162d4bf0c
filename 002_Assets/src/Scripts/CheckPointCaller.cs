/*
 * Keeps copies of stage and charaNum taken in Start and compares them every frame. Each stage
 * change fires its checkpoints once, and each unit gained fires one interstitial check.
 */
using UnityEngine;
using VelriNex;

//ゲーム画面のチェックポイント: 起動・ポーズ・ステージ(レビュー催促、キャンペーン)、キャラ購入・累計生産(インタースティシャル)
public class CheckPointCaller : MonoBehaviour {
	int stage;
	int[] charaNum;

	void Start(){
		ReviewManager.instance.CheckPoint_Start();
		stage = App.stage;
		charaNum = (int[])App.charaNum.Clone();
	}

	void Update(){
		if( App.stage != stage ){
			stage = App.stage;
			ReviewManager.instance.CheckPoint_Stage( stage );
			AdManager.ins.CheckCampaignPoint( "stage_" + stage );
		}
		for( int i = 0; i < charaNum.Length; i++ ){
			for( ; charaNum[i] < App.charaNum[i]; charaNum[i]++ ){
				// Counts below zero are skipped, e.g. a rise from -1 to 2 calls ShowAutoProdInter
				// twice.
				if( charaNum[i] >= 0 ){
					AdManager.ins.ShowAutoProdInter( i + 1 );
				}
			}
			charaNum[i] = App.charaNum[i];
		}
		AdManager.ins.ShowTotalProdInter( App.ruikeiProd );
	}

	void OnApplicationPause( bool paused ){
		if( paused ){
			ReviewManager.instance.CheckPoint_Pause();
		}
	}
}
