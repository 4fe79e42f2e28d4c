// Stand-in for the analytics service: it prints each event instead of sending it.
using UnityEngine;

public class LANRIDORFlurry
{
    public static LANRIDORFlurry Instance { get; } = new LANRIDORFlurry();

    public void pSetEventKeyVal(string key, string value)
    {
        Debug.Log("Analytics: " + key + " = " + value);
    }
}
