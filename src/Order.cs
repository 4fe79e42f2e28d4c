/*
 * Holds one delivery job: pickup and drop transforms, passenger count, reward, and an expiry time
 * fixed at creation as Time.time plus expireDelay. isExpired compares that time with the current
 * game time.
 */
using UnityEngine;

public class Order {

	public Transform pickPoint{ get; protected set;}
	public Transform dropPoint{ get; protected set;}
	public Civilian civilian { get; set;}
	public int passangersNum{ get; protected set;}
	public int reward{ get; protected set;}

    private float orderExpireTime;
    public bool isExpired 
    { 
        get {
            // Uses scaled time, so an order does not expire while timeScale is 0.
            return orderExpireTime < Time.time;
        }
    }

    //ожидание клиента
    public Order(Transform pick, Transform drop, int passengersNum, int reward, float expireDelay = 10)
    {
        this.pickPoint = pick;
        this.dropPoint = drop;
        this.passangersNum = passengersNum;
        this.reward = reward;
        this.civilian = null;
        this.orderExpireTime = Time.time + expireDelay;
    }
}
