/*
 * Places minimap icons by scaling world X and Z to the map rect's size. Start works out map units
 * per world unit from worldSizeX and worldSizeZ. Update maps the Player-tagged car, and any pickup
 * or drop point that GameController reports, to local positions centred on the rect. offset shifts
 * the world position before scaling.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    [Header("Icons")]
    public Transform playerIcon;
    public Transform pickIcon;
    public Transform dropIcon;

    [Header("World size")]
    public float worldSizeX;
    public float worldSizeZ;

    private Transform player;

    public float modX;
    public float modY;

    public Vector3 offset;

    private float mapSzX;
    private float mapSzY;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        mapSzX = GetComponent<RectTransform>().rect.width;
        mapSzY = GetComponent<RectTransform>().rect.height;
        // A 500-unit-wide map for a 1000-unit world gives modX 0.5, so world x 600 with no offset
        // lands at 600 × 0.5 − 250 = 50.
        modX = mapSzX / worldSizeX;
        modY = mapSzY / worldSizeZ;
    }
	
    void Update()
    {
        // Finds the car again after ChangeTaxi destroys it and spawns a new one.
        if (player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player").transform;
        }
        {
            var point = player.position + offset;
            playerIcon.localPosition = new Vector3(point.x * modX - mapSzX / 2, point.z * modY - mapSzY / 2, 0);
            // The icon turns opposite to the car's yaw, shifted by 90 degrees: yaw 0 gives 90
            // degrees, yaw 90 gives 0.
            playerIcon.localRotation = Quaternion.AngleAxis(-player.rotation.eulerAngles.y + 90, Vector3.forward);
        }
        Vector3 pp;
        if (GameController.Instance.GetPickPoint(out pp))
        {
            var point = pp + offset;
            pickIcon.localPosition = new Vector3(point.x * modX - mapSzX / 2, point.z * modY - mapSzY / 2, 0);
            pickIcon.gameObject.SetActive(true);
        }
        else
        {
            // Each icon is hidden whenever GameController is not in the matching state.
            pickIcon.gameObject.SetActive(false);
        }
        if (GameController.Instance.GetDropPoint(out pp))
        {
            var point = pp + offset;
            dropIcon.localPosition = new Vector3(point.x * modX - mapSzX / 2, point.z * modY - mapSzY / 2, 0);
            dropIcon.gameObject.SetActive(true);
        }
        else
        {
            dropIcon.gameObject.SetActive(false);
        }
    }
}
