using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Holds no state or behaviour.
/// </summary>
public class BattleFramework : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
