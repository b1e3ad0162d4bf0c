/*
 * Runs a story script as a coroutine, one line at a time. Interpretation fills stockMessage, and
 * the loop types it out one character every displaySpeed seconds until a message-box click shows
 * the rest. Then PostInterpretation runs, and a line holding "[p]" waits for a click and clears
 * the box. Each run stops early once story animation ends or the coroutine field no longer holds
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using VelriNex;

public partial class StoryController
{
	//スクリプトを1行ずつ実行する
	IEnumerator Parse( string text )
	{
		// IsPlaying compares the field with this copy at each checkpoint, so this run stops once
		// the field holds another coroutine.
		Coroutine owner = coroutine;

		if( tm == null )
		{
			tm = this.transform.FindDeep( "bg_story_mes" ).GetComponentInChildren< Text >();
		}

		//スキップで止めた前のストーリーのクリック待ちが残っていたら解放する
		if( App.isInputWait )
		{
			App.isMesBoxClick = true;
			yield return null;
		}
		App.isMesBoxClick = false;
		isSkip = false;
		tm.text = string.Empty;

		parses = text.Replace( "\r" , string.Empty ).Split( newline );
		foreach( string parse in parses )
		{
			foreach( string c in commandList )
			{
				// This is a substring test, so a command anywhere in the line sets its flag, e.g.
				// "[p]" at the end of "Hello[p]".
				command[ c ] = parse.IndexOf( c ) >= 0;
			}
			stockMessage = string.Empty;
			stockMessageLen = 0;

			yield return StartCoroutine( Interpretation( parse ) );
			if( !IsPlaying( owner ) ) yield break;

			//1文字ずつ表示。クリックされたら残りを一度に出す
			string shown = tm.text;
			for( int i = 1 ; i <= stockMessageLen ; i++ )
			{
				if( App.isMesBoxClick )
				{
					App.isMesBoxClick = false;
					isSkip = true;
				}
				if( isSkip ) break;

				tm.text = shown + stockMessage.Substring( 0 , i );
				yield return new WaitForSeconds( displaySpeed );
				if( !IsPlaying( owner ) ) yield break;
			}
			tm.text = shown + stockMessage;

			yield return StartCoroutine( PostInterpretation( parse ) );
			if( command[ "[p]" ] )
			{
				//改ページ:クリック待ちの後メッセージクリア
				App.isInputWait = true;
				yield return StartCoroutine( CommandClickWait() );
				tm.text = string.Empty;
			}
			if( !IsPlaying( owner ) ) yield break;
		}

		StoryEnd();
	}

	bool IsPlaying( Coroutine owner )
	{
		return App.isStoryModeAnim && coroutine == owner;
	}
}
