/*
 * An empty LANRIDORMenu component with no fields or behaviour.
 */
using UnityEngine;

public class LANRIDORMenu : MonoBehaviour {
    

    	
}
