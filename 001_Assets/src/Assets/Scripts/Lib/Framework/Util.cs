/*
 * Builds UI objects from Resources prefabs and turns image bytes into Sprites. CreatePopup and
 * CreateWindow each keep one object in App.nowPopupObj and App.nowWindowObj: a new one replaces
 * and destroys the old, while a failed load leaves the old one open. GetSprite reads a file under
 * persistentDataPath and returns null when it is absent.
 */
using UnityEngine;
using System.IO;

namespace VelriNex
{
	public static class Util
	{
		public static readonly Vector2 center = new Vector2( 0.5f , 0.5f );

		//Resources下のプレハブを名前と親を付けて生成する(見つからなければnull)
		public static GameObject CreateGameObject( string prefabPath , string name , Transform parent )
		{
			return Create( prefabPath , name , parent , true );
		}

		static GameObject Create( string prefabPath , string name , Transform parent , bool worldPositionStays )
		{
			GameObject prefab = Resources.Load( prefabPath ) as GameObject;
			if( prefab == null )
			{
				Debug.LogError( "prefab not found:" + prefabPath );
				return null;
			}

			GameObject obj = Object.Instantiate( prefab ) as GameObject;
			obj.name = name;
			if( parent != null )
			{
				// With worldPositionStays true the object keeps its world position when parented;
				// CreateGameObject passes true.
				obj.transform.SetParent( parent , worldPositionStays );
			}
			return obj;
		}

		//ポップアップは1枚だけ。前のポップアップは閉じる
		public static GameObject CreatePopup( string prefabPath , string name , Transform parent = null , bool worldPositionStays = true )
		{
			return Replace( ref App.nowPopupObj , Create( prefabPath , name , parent , worldPositionStays ) );
		}

		//ウィンドウは1枚だけ。前のウィンドウは閉じる
		public static GameObject CreateWindow( string prefabPath , string name , Transform parent )
		{
			return Replace( ref App.nowWindowObj , CreateGameObject( prefabPath , name , parent ) );
		}

		static GameObject Replace( ref GameObject now , GameObject obj )
		{
			if( obj != null )
			{
				if( now != null )
				{
					// Object.Destroy takes effect at the end of the frame, so the old object still
					// exists for the rest of this one.
					Object.Destroy( now );
				}
				now = obj;
			}
			return obj;
		}

		//persistentDataPath下の画像ファイルをSpriteにする
		public static Sprite GetSprite( string path , Vector2 pivot , bool flag )
		{
			string file = Application.persistentDataPath + "/" + path;
			if( !File.Exists( file ) )
			{
				return null;
			}
			return ImageToSprite( File.ReadAllBytes( file ) , pivot );
		}

		public static Sprite ImageToSprite( byte[] data , Vector2 pivot )
		{
			Texture2D texture = new Texture2D( 2 , 2 );
			texture.LoadImage( data );
			return Sprite.Create( texture , new Rect( 0f , 0f , texture.width , texture.height ) , pivot );
		}
	}
}
