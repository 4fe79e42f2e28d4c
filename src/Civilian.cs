using UnityEngine;
using System.Collections;

/// <summary>
/// A passenger that walks from where it stands to a point.
/// </summary>
public class Civilian : MonoBehaviour
{
    [SerializeField]
    private float walkSpeed = 1.5f;

    public void MoveOut(Vector3 point)
    {
        StartCoroutine(Walk(point));
    }

    IEnumerator Walk(Vector3 point)
    {
        while (Vector3.Distance(transform.position, point) > walkSpeed * Time.deltaTime)
        {
            transform.position += (point - transform.position).normalized * walkSpeed * Time.deltaTime;
            yield return null;
        }
        transform.position = point;
    }
}
