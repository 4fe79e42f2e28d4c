/*
 * Holds a taxi's shop name, its price and four stats. Each stat is a base value raised by
 * UpgradeMod for each upgrade level, and Start copies speed, brake and steering into the car
 * controller.
 */
using UnityEngine;

/// <summary>
/// A taxi's shop data: name, price and four upgradable stats, each val + UpgradeMod * level.
/// </summary>
public class Car : MonoBehaviour
{
    [System.Serializable]
    public class Stat
    {
        public float val;
        public int level;
        public int upgradePrice;
    }

    public string nameInShop;
    public int price;
    public float UpgradeMod = 0.5f;
    public Stat speed;
    public Stat brake;
    public Stat steering;
    public Stat prestige;

    public float Speed { get { return Value(speed); } }
    public float Brake { get { return Value(brake); } }
    public float Steering { get { return Value(steering); } }
    public float Prestige { get { return Value(prestige); } }

    void Start()
    {
        UpdateRCC();
    }

    float Value(Stat stat)
    {
        // The Yellow cab's speed of 4 at level 2 gives 4 + 0.5 × 2 = 5.
        return stat.val + UpgradeMod * stat.level;
    }

    public void UpdateRCC()
    {
        RCCCarControllerV2 rcc = GetComponent<RCCCarControllerV2>();
        // Prestige is not copied to any controller field.
        rcc.maxSpeed = Speed;
        rcc.brakeTorque = Brake;
        rcc.steerAngle = Steering;
    }
}
