// Stand-in for the car-physics package's controller: no physics; the player's driving moves the car.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    public float speed;
    public bool canControl = true;
    public bool mobileController;
    public bool steeringWheelControl;
    public float maxSpeed;
    public float brakeTorque;
    public float steerAngle;

    // Brings the car to the point, heading that way, at the given speed; only while it can be driven.
    public bool DriveTo(Vector3 point, float newSpeed)
    {
        if (!enabled || !canControl) return false;
        var way = point - transform.position;
        way.y = 0;
        if (way.sqrMagnitude > 0) transform.rotation = Quaternion.LookRotation(way);
        transform.position = point;
        speed = newSpeed;
        return true;
    }
}
