using UnityEngine;

/// <summary>
/// Turns its object toward the target every frame.
/// </summary>
public class Arrow : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        if (target != null)
        {
            transform.rotation = Quaternion.LookRotation(target.position - transform.position);
        }
    }
}
