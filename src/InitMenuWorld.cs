/*
 * Instantiates every prefab in objects when the component wakes.
 */
using UnityEngine;

public class InitMenuWorld : MonoBehaviour {

    [SerializeField]
    GameObject[] objects;
    void Awake()
    {
        foreach (var item in objects)
        {
            Instantiate(item);
        }
    }
}
