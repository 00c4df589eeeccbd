using UnityEngine;

/// <summary>
/// Logs each enable and disable of its GameObject.
/// </summary>
public class DetectStateChangeScript : MonoBehaviour
{

	// Use this for initialization
	void Awake ()
	{

	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnEnable()
	{
		Debug.Log(gameObject.name + " enabled");
	}
	
	void OnDisable()
	{
		Debug.Log(gameObject.name + " disabled");
	}
}
