/*
 * Makes the object drift around its start position. It moves toward a random target at moveSpeed
 * units per second. Once it is within one frame's step of that target, it picks a new one on a
 * sphere of radius moveRadius around the start.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField]
    private float moveSpeed = 0.02f;
    [SerializeField]
    private float moveRadius = 0.5f;
    private Vector3 originalPos;
    private Vector3 newPos;

    // Use this for initialization
    void Start()
    {
        originalPos = this.transform.position;
        newPos = this.transform.position;
    }
	
    // Update is called once per frame
    void Update()
    {
        if (Vector3.Distance(this.transform.position, newPos) <= moveSpeed * Time.deltaTime)
        {
            newPos = originalPos + Random.onUnitSphere * moveRadius;
        }
        this.transform.position += (newPos - this.transform.position).normalized * Time.deltaTime * moveSpeed;
    }
}
