/*
 * Callback for a named message from a sender object carrying one string parameter.
 */
using UnityEngine;

public interface IRecieverMessage
{
	void OnRecieve( string callFuncName , GameObject sender , string param );
}
