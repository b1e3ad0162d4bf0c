/*
 * Runs a text-script story. StoryInit records the story as viewed in the saved counters, then
 * starts Compile. Compile builds a file URL from the user's language folder and a per-story base
 * name, loads it with WWW and passes the text to Parse. Interpretation handles one parsed line by
 * reading flags from the `command` dictionary, which must already hold an entry for every tag it
 * reads or the indexer throws. PostInterpretation then waits for a message-box click when "[l]" is
 * flagged. StoryEnd removes every "StoryImage"-tagged object and stops the coroutine that
 * StoryInit stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using VelriNex;
using System.Globalization;

public partial class StoryController : MonoBehaviour
{
	/// <summary>
	/// Set by Singleton from Awake; a later instance destroys its own GameObject instead.
	/// </summary>
	public static StoryController instance = null;
	/// <summary>
	/// Convert deletes every one of these tags from a text line before showing it.
	/// </summary>
	string[] commandList = { "[wait]", "[cm]", "[l]", "[p]" ,"[exit]","[bg]" ,"[image]","[imageclear]"};
	/// <summary>
	/// Read as search/replacement pairs, so the length must stay even; an odd length makes Convert
	/// log an error and return before escapes and language replacement run.
	/// </summary>
	string[] escapes = { "%newline%" , "\n" };
	public float displaySpeed = 0.1f;//メッセージ表示速度
	[System.NonSerialized]
	public string nextScene = "02.select";//遷移先
	/// <summary>
	/// Interpretation sets this back to false after handling any command line.
	/// </summary>
	public bool isSkip = false;//AddMessageから途中で呼ばれたかどうか
	public string[] parses;//改行ごとに命令分割したもの
	char newline = "\n"[0];

	TextAsset ta;
	Text tm;
	Dictionary<string, bool> command = new Dictionary<string, bool>();

	/// <summary>
	/// Holds the last converted text line; its length is cached in stockMessageLen.
	/// </summary>
	string stockMessage = string.Empty;
	int stockMessageLen = 0;
	Coroutine coroutine;


	/// <summary>
	/// Because of the else-if chain, only the first true flag in this order acts on a line; a line
	/// with no command flag counts as text.
	/// </summary>
	IEnumerator Interpretation( string parse )
	{
		if( command[ "[wait]" ] )
		{
			//waitコマンド
			//|区切りで後ろに、秒数
			yield return StartCoroutine( CommandWait( parse ) );
		}
		else if( command[ "[cm]" ] )
		{
			tm.text = string.Empty;//メッセージクリア
		}
		else if( command[ "[exit]" ] )
		{
			// StoryEnd also stops the stored coroutine, so nothing after this is expected to run.
			instance.StoryEnd();
		}
		else if( command[ "[bg]" ] )
		{
			yield return StartCoroutine( CommandBackGroundChange( parse ) );
		}
		else if( command[ "[image]" ] )
		{
			yield return StartCoroutine( CommandImage( parse ) );
		}
		else if( command[ "[imageclear]" ] )
		{
			//"StoryImage"タグ付いているものをすべて削除する
			GameObject[] objArr = GameObject.FindGameObjectsWithTag( "StoryImage" );
			foreach( GameObject obj in objArr )
			{
				Destroy( obj );
			}
		}
		else
		{
			//前から順に、エスケープコードを置換していく
			stockMessage = Convert( parse );
			stockMessageLen = stockMessage.Length;
			// Text lines leave isSkip as it was; only command lines reset it below.
			yield break;
		}

		//コマンドを読んでしまった場合は、連打からクリック待機に変えてしまう
		isSkip = false;

		yield break;
	}

	IEnumerator PostInterpretation( string parse )
	{
		if( command[ "[l]" ] )
		{
			// Set before waiting; CommandClickWait clears both this and the click flag when it
			// returns.
			App.isInputWait = true;
			yield return StartCoroutine( CommandClickWait() );
			// One extra frame, so the click that ended the wait is not read again.
			yield return null;//連打防止
		}
	}

	IEnumerator CommandWait( string src )
	{
		// For "[wait]|1.5", spl[1] is "1.5" and the wait is 1.5 seconds; an unparsable value
		// leaves 0, so the wait ends after a frame.
		string[] spl = src.Split( "|"[ 0 ] );

		if( spl.Length >= 2 )
		{
			float waitTime = 0f;
			float.TryParse( spl[ 1 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out waitTime );

			yield return new WaitForSeconds( waitTime );
		}
	}

	IEnumerator CommandClickWait()
	{
		// Polls once per frame until some other code sets the click flag.
		while( App.isMesBoxClick == false )
		{
			yield return null;
		}

		App.isMesBoxClick = false;
		App.isInputWait = false;
	}


	IEnumerator CommandBackGroundChange( string src )
	{
		string[] spl = src.Split( "|"[ 0 ] );

		if( spl.Length >= 2 )
		{
			// Removes a carriage return so it does not become part of the resource name.
			spl[ 1 ] = spl[ 1 ].Replace( "\r" , string.Empty );

			// Needs a child named "bg_stage"; if the sprite is not found, Resources.Load returns
			// null and the background sprite is cleared.
			SpriteRenderer render = this.transform.FindChild("bg_stage").GetComponent< SpriteRenderer >();
			render.sprite = Resources.Load< Sprite >( "Image/" + spl[ 1 ] );
		}
		yield break;
	}

	/// <summary>
	/// Missing or unparsable parts stay 0: "1,2" gives (1,2,0); an empty string gives Vector3.zero.
	/// </summary>
	Vector3 StringToVector3( string str )
	{
		if( str == string.Empty )
		{
			return Vector3.zero;
		}

		string[] spl = str.Split( ","[ 0 ] );

		float x = 0f;
		float y = 0f;
		float z = 0f;

		if( spl.Length >= 1 )
		{
			float.TryParse( spl[ 0 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out x );
		}
		if( spl.Length >= 2 )
		{
			float.TryParse( spl[ 1 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out y );
		}
		if( spl.Length >= 3 )
		{
			float.TryParse( spl[ 2] , NumberStyles.Float , CultureInfo.InvariantCulture , out z );
		}

		return new Vector3( x , y , z );
	}

	/// <summary>
	/// Only an empty string gives identity; "0,0,1" gives (0,0,1,0) because w stays 0 unless a
	/// fourth value is given.
	/// </summary>
	Quaternion StringToQuaternion( string str )
	{
		if( str == string.Empty )
		{
			return Quaternion.identity;
		}
		string[] spl = str.Split( ","[ 0 ] );

		float x = 0f;
		float y = 0f;
		float z = 0f;
		float w = 0f;

		if( spl.Length >= 1 )
		{
			float.TryParse( spl[ 0 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out x );
		}
		if( spl.Length >= 2 )
		{
			float.TryParse( spl[ 1 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out y );
		}
		if( spl.Length >= 3 )
		{
			float.TryParse( spl[ 2 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out z );
		}
		if( spl.Length >= 4 )
		{
			float.TryParse( spl[ 3 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out w );
		}

		return new Quaternion( x , y , z , w );
	}

	/// <summary>
	/// Only an empty string gives white; "1,0,0" gives alpha 0 because alpha defaults to 0 here.
	/// </summary>
	Color StringToColor( string str )
	{
		if( str == string.Empty )
		{
			return Color.white;
		}

		string[] spl = str.Split( ","[ 0 ] );

		float r = 0f;
		float g = 0f;
		float b = 0f;
		float a = 0f;

		if( spl.Length >= 1 )
		{
			float.TryParse( spl[ 0 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out r );
		}
		if( spl.Length >= 2 )
		{
			float.TryParse( spl[ 1 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out g );
		}
		if( spl.Length >= 3 )
		{
			float.TryParse( spl[ 2 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out b );
		}
		if( spl.Length >= 4 )
		{
			float.TryParse( spl[ 3 ] , NumberStyles.Float , CultureInfo.InvariantCulture , out a );
		}

		return new Color( r , g , b , a );
	}
	/// <summary>
	/// Each '|' segment is matched by substring, tested in the order storage, name, pos, rot,
	/// scale, color. The first matching key wins, and its text is removed to leave the value.
	/// </summary>
	IEnumerator CommandImage( string src )
	{
		string[] spl = src.Split( "|"[ 0 ] );

		if( spl.Length >= 2 )
		{
			//str解析
			//|区切りで処理
			//文法
			//|storage="imagename.jpg"/(必須)	在Resources/Image下圖片名
			//|name="trans"/						transform名
			//|pos="0.0,0.0,0.0"/					transform pos
			//|rot="0.0,0.0,0.0,0.0"/				transform rot
			//|scale="1.0,1.0,1.0"/				transform scale
			//|color="1.0,1.0,1.0,1.0"/			color
			string storage = string.Empty;
			string name = "image";
			Vector3 pos = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			Vector3 scale = new Vector3( 1f , 1f , 1f );
			Color color = Color.white;
			foreach( string spl_str in spl )
			{
				//読み込み不可能データをスルーしていく
				if( spl_str == string.Empty || spl_str.Length <= 1 )
				{
					continue;
				}

				if( spl_str.IndexOf( "storage=" ) >= 0 )
				{
					storage = spl_str.Replace( "storage=" , string.Empty );
				}
				else if( spl_str.IndexOf( "name=" ) >= 0 )
				{
					name = spl_str.Replace( "name=" , string.Empty );
				}
				else if( spl_str.IndexOf( "pos=" ) >= 0 )
				{
					//3つの値で判定しないとならない
					pos = StringToVector3( spl_str.Replace( "pos=" , string.Empty ) );
				}
				else if( spl_str.IndexOf( "rot=" ) >= 0 )
				{
					//4つの値で場合決めする
					rot = StringToQuaternion( spl_str.Replace( "rot=" , string.Empty ) );
				}
				else if( spl_str.IndexOf( "scale=" ) >= 0 )
				{
					//3つの値で判定しないとならない
					scale = StringToVector3( spl_str.Replace( "scale=" , string.Empty ) );
				}
				else if( spl_str.IndexOf( "color=" ) >= 0 )
				{
					//4つの値で場合決めする
					color = StringToColor( spl_str.Replace( "color=" , string.Empty ) );
				}
				else
				{
					// The segment holding the "[image]" tag itself is ignored. Any other unknown
					// segment ends the command before anything is created or changed.
					if( spl_str.IndexOf( "[image]" ) >= 0 )
					{
						//コマンドひっかかったら無視
						continue;
					}
					Debug.Log( "文法エラー [image]:" + spl_str + "/len:" + spl_str.Length );
					yield break;
				}
			}

			//指定されたnameのgoが見つかったらそいつ、見つからなかったら新規に作る
			GameObject go = null;
			// Reuses a tagged object whose name matches, so repeating [image] with the same name
			// moves or restyles it instead of adding a copy.
			GameObject[] objArr = GameObject.FindGameObjectsWithTag( "StoryImage" );
			foreach( GameObject obj in objArr )
			{
				if( obj.name == name )
				{
					go = obj;
					break;
				}
			}

			if( go == null )
			{
				go = new GameObject();
				var render = go.AddComponent< SpriteRenderer >();

				// Position is pos plus this object's position plus (half screen width, 60 minus
				// half screen height, -6). For example, a 640x960 screen gives an added offset of
				// (320, -420, -6).
				go.transform.position = pos + this.transform.position + new Vector3( CameraUtility.gameScreenWidth * 0.5f , 60f - (CameraUtility.gameScreenHeight * 0.5f) , -6f );
				go.transform.rotation = rot;
				go.transform.localScale = scale;

				storage = storage.Replace( "\r" , string.Empty );
				Debug.Log( "Image/" + storage );
				render.sprite = Resources.Load< Sprite >( "Image/" + storage );

				render.color = color;
				go.name = name;
				// This tag lets [imageclear], StoryEnd and later [image] commands find the object.
				go.tag = "StoryImage";

				go.transform.parent = this.transform;
			}
			else
			{
				var render = go.GetComponent< SpriteRenderer >();

				go.transform.position = pos + this.transform.position + new Vector3( CameraUtility.gameScreenWidth * 0.5f , 60f - (CameraUtility.gameScreenHeight * 0.5f) , -6f );
				go.transform.rotation = rot;
				go.transform.localScale = scale;

				storage = storage.Replace( "\r" , string.Empty );
				// On an existing image, leaving out storage keeps the current sprite.
				if( storage.Length >= 1 )
				{
					render.sprite = Resources.Load< Sprite >( "Image/" + storage );
				}
				render.color = color;
			}
		}
		yield break;
	}


	void Awake()
	{
		Singleton();
	}

	public void StoryEnd()
	{
		App.isStoryModeAnim = false;

		CameraUtility.instance.BackTrans();

		GameObject[] objArr = GameObject.FindGameObjectsWithTag( "StoryImage" );
		foreach( GameObject obj in objArr )
		{
			Destroy( obj );
		}

		//コルーチンを止めて
		StopCoroutine( coroutine );

		Debug.Log( "セレクトストーリーID:" + App.selectStoryID );
	}

	//App.selectStoryIDを参考に引数を作る
	public void StoryInit( int selectStoryID )
	{
		App.isStoryModeAnim = true;

		App.selectStoryID = selectStoryID;

		UserDataManager.instance.UserToApp();
		if( App.cntLookedStory[ App.selectStoryID ] <= 0 )
		{
			App.cntLookedStory[ App.selectStoryID ] = 1;
		}
		else
		{
			App.cntLookedStory[ App.selectStoryID ] += 1;
		}
		UserDataManager.instance.AppToUser();

		//IDが0番になっていたら(開始ストーリーはIDゼロ決め打ちで呼び出されるため)
		//StoryModeSceneではIDゼロがないため便宜的に1番目の初期化処理を呼び出す
		if( selectStoryID <= 0 )
		{
			selectStoryID = 1;
		}

		coroutine = StartCoroutine( Compile( selectStoryID ) );
	}


	/// <summary>
	/// stageNum picks Loadtext[stageNum - 1], so only 1 to 3 are valid indexes.
	/// </summary>
	IEnumerator Compile( int stageNum ){
		WWW www;
		ta = new TextAsset();

		//ステージによって変化させる
		string[] Loadtext;
		if( VelriNex.User.systemLanguage == SystemLanguage.Japanese )
		{
			Loadtext = new string[] { "tetra_level1" , "ioPA_intro" , "intro" };
		}
		else if( VelriNex.User.systemLanguage == SystemLanguage.ChineseTraditional )
		{
			Loadtext = new string[] { "tetra_level1" , "IoPA_intro" , "intro" };
		}
		else
		{
			Loadtext = new string[] { "tetra_level1" , "ioPA_intro" , "intro" };
		}

		parses = new string[ 0 ];

		var path = string.Empty;
		var typeNames = string.Empty;
		// Language names not listed here get no suffix.
		if( User.langName == "la_jp" ){ typeNames = string.Empty; }
		if( User.langName == "la_cn" ){ typeNames = "_HK"; }
		if( User.langName == "la_ti" ){ typeNames = "_ジェンキンス式ローマ字"; }
		if( User.langName == "la_en" ){ typeNames = "_ジェンキンス式ローマ字"; }

		path = "file:///" + Application.streamingAssetsPath + "/" + User.langName + "/" + Loadtext[ stageNum - 1 ] + typeNames + ".txt";
		www = new UnityEngine.WWW( path );

		Debug.Log( "path:" + path );
		//ファイル読み込み処理終わるまで待機する
		yield return www;
		yield return StartCoroutine( Parse(www.text) );
	}

	void Singleton()
	{
		if( instance != null )
		{
			Destroy( this.gameObject );
			return;
		}
		instance = this;
	}

	//渡された文字列に置換処理を加える
	string Convert(string src)
	{
		//コマンドの処理
		//コマンドリストに入っている文字列は削除しておく
		foreach(string s in commandList)
		{
			src = src.Replace(s, string.Empty);
		}
		
		//エスケープの処理
		//前から順に、エスケープコードを置換していく
		if(escapes.Length % 2 == 1)
		{
			Debug.LogError("escapesの設定がおかしい");
			return src;
		}
		// Steps through pairs, so "%newline%" becomes a real line break.
		for(int i = 0; i < escapes.Length; i += 2)
		{
			src = src.Replace(escapes[i], escapes[i + 1]);
		}


		//言語置換処理
		src = VelriNex.App.Rep(src);

		return src;
	}
}
