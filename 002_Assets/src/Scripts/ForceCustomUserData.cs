/*
 * Component whose Start and Update are empty, so it adds no behavior.
 */
using UnityEngine;
using VelriNex;
using System.Security.Cryptography;

public class ForceCustomUserData : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}

}
