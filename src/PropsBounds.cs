/*
 * Has empty Start and Update methods, so adding it changes no behaviour.
 */
using FullInspector;
using UnityEngine;

public class PropsBounds : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update () {
	
	}
}
