// Stand-in for the car-physics package's camera: it follows the player's car.
using UnityEngine;

public class RCCCarCamera : MonoBehaviour
{
    public Transform playerCar;

    void Update()
    {
        if (playerCar != null) transform.position = playerCar.position;
    }
}
