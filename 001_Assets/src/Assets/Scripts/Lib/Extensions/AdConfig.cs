/*
 * Turns a video ad's point string into a chip count and, only when it is above 0, credits it
 * through ServerManager.ChipAPI under "video" and logs the reply.
 */
using UnityEngine;

//動画広告の報酬(*_video_pointはチップ枚数)
public class AdConfig
{
	public string GetRewardContents( string videoPoint )
	{
		return string.Empty + Chip( videoPoint );
	}

	public void DidReward( string videoPoint )
	{
		int chip = Chip( videoPoint );
		if( chip <= 0 )
		{
			return;
		}
		ServerManager.instance.ChipAPI( "video" , chip , ( bool res ) =>
		{
			Debug.Log( "video reward:" + chip + "/" + res );
		} );
	}

	int Chip( string videoPoint )
	{
		int chip = 0;
		int.TryParse( videoPoint , out chip );
		return chip;
	}
}
