// Stand-in for the car-physics package's on-screen controls: the type alone.
using UnityEngine;

public class RCCMobileButtons : MonoBehaviour
{
}
