/*
 * Has empty Start and Update methods and therefore does nothing.
 */
using UnityEngine;

public class PlayClick : MonoBehaviour 
{
	void Start () {
	}
	
	void Update () {
	
	}

}
