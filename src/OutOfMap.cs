/*
 * A trigger that respawns the taxi at the spawn point when the player car, or a direct child of
 * it, enters.
 */
using UnityEngine;

public class OutOfMap : MonoBehaviour
{
    void OnTriggerEnter (Collider other)
    {
        if (other.CompareTag("Player") || (other.transform.parent != null && other.transform.parent.CompareTag("Player")))
        {
            GameController.Instance.ButtonRestart();
        }
    }
}
