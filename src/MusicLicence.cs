using UnityEngine;

/// <summary>
/// Holds only empty lifecycle methods.
/// </summary>
public class MusicLicence : MonoBehaviour
{
    public MusicLicence()
    {

    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
