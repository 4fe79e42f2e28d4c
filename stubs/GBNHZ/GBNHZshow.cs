// Stand-in for the advert service: it only says that an advert is shown.
using UnityEngine;

public class GBNHZshow : MonoBehaviour
{
    public void ShowNow()
    {
        Debug.Log("Advert shown");
    }
}
