/*
 * Finds the first object with exactly the given name in a hierarchy, the starting object included,
 * skipping inactive ones unless asked, and returns null when none matches; the Transform overload
 * forwards here.
 */
using UnityEngine;

public static class GameObjectExtensions
{
	//子孫(自分を含む)から名前で探す
	public static GameObject FindDeep( this GameObject self , string name , bool includeInactive = false )
	{
		foreach( Transform t in self.GetComponentsInChildren< Transform >( includeInactive ) )
		{
			if( t.name == name )
			{
				return t.gameObject;
			}
		}
		return null;
	}

	public static GameObject FindDeep( this Transform self , string name , bool includeInactive = false )
	{
		return self.gameObject.FindDeep( name , includeInactive );
	}
}
