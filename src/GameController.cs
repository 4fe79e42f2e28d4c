/*
 * Runs the taxi order loop as a state machine. Patrol waits one second and enters GotOrder, which
 * picks random pickup and drop points by distance and builds an Order that expires unless the
 * player confirms it. Confirming charges three quarters of the reward, starts a countdown that
 * ends in GameManager.Lose, and arms the arrival triggers; stopping at the pickup point calls
 * GameManager.Win. Listeners register Action callbacks for the patrol, new-order, confirm, pickup
 * and drop events. It also spawns and swaps the player's taxi prefab, whose index is saved in
 * PlayerPrefs, and calls ShowNow on a GBNHZshow every 150 unscaled seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using Gamelogic.Extensions;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Stages of one order; Start registers handlers only for Patrol, GotOrder, MoveToClient and
    /// Pick.
    /// </summary>
    private enum State
    {
        Patrol,
        GotOrder,
        MoveToClient,
        Pick,
        MoveToDest,
        Drop
    }

    [Header("Order parameters")]
    [SerializeField]
	private float orderExpireTime = 10f;
    /// <summary>
    /// Distance band in world units between the taxi and a candidate pickup point; OnGotOrderStart
    /// compares squared distances against the squared limits.
    /// </summary>
    [SerializeField]
    private float nextClientRangeMin = 0;
    [SerializeField]
    private float nextClientRangeMax = 1000f;
    /// <summary>
    /// Distance band between the pickup and drop points. tripRangeMin also divides into the reward,
    /// so it must not be zero.
    /// </summary>
    [SerializeField]
    private float tripRangeMin = 50f;
    [SerializeField]
    private float tripRangeMax = 300f;

    [Header("Player")]
    [SerializeField]
    private RCCCarCamera rccCarCamera;
    [SerializeField]
    private Transform spawnPoint;
    [SerializeField]
    private RCCMobileButtons rccControls;

    [Header("Collections")]
    [SerializeField]
    private GameObject[] civilianPrefabs;
    [SerializeField]
    private Transform pickPointsContainer;
    /// <summary>
    /// Filled in Start from the container's children; each point is snapped to the ground and
    /// hidden until an order shows it.
    /// </summary>
    private Transform[] pickupPoints;

    public Order order; //текущий заказ, полученный от диспечера

    private static GameController instance; //синглтон

    /// <summary>
    /// The spawned player taxi. ChangeTaxi replaces it, and order distances are measured from it.
    /// </summary>
    public GameObject currentTaxiGo;
    /// <summary>
    /// Counts unscaled seconds, so it keeps running while timeScale is 0.
    /// </summary>
    private float adsTimer;

    /// <summary>
    /// Finds the scene's GameController on first access and caches it; the result is null if there
    /// is none.
    /// </summary>
    public static GameController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameController>();
            }
            return instance;
        }
    }

    #region Callbacks
    // пустые заказы 
    private Action cbPatrol;

    /// <summary>
    /// Handlers are combined with +=, so registering the same handler twice makes it run twice per
    /// event.
    /// </summary>
    public void RegisterOnPatrolCallback(Action cb)
    {
        cbPatrol += cb;
    }

    // получили заказ
    private Action<Order> cbGotOrder; 
    
    public void RegisterOnGotOrderCallback(Action<Order> cb)
    {
        cbGotOrder += cb;
    }

    // подтвердили заказ
    private Action<Order> cbConfirmOrder; 
    
    public void RegisterOnConfirmOrderCallback(Action<Order> cb)
    {
        cbConfirmOrder += cb;
    }

    // забрали клиента
    private Action<Order> cbPickedClient; 
    
    public void RegisterOnPickedClientCallback(Action<Order> cb)
    {
        cbPickedClient += cb;
    }

    // сдали клиента
    private Action<Order> cbDroppedClient; 
    
    public void RegisterOnDroppedClientCallback(Action<Order> cb)
    {
        cbDroppedClient += cb;
    }
    #endregion

    /// <summary>
    /// Start snaps the points, builds the state machine and then spawns the saved taxi.
    /// </summary>
    void Start()
    {
        Time.timeScale = 1f;
        pickupPoints = new Transform[pickPointsContainer.childCount];
        // Each snapped point sits this many units above the surface the ray hits.
        float height = 0.25f;
        for (int i = 0; i < pickupPoints.Length; i++)
        {
            pickupPoints[i] = pickPointsContainer.GetChild(i);
            RaycastHit hit;
            // проецируем точку 200м вверх на мостовую
            if (Physics.Raycast(pickupPoints[i].position + Vector3.up * 200, Vector3.down, out hit))
            {
                // If the ray hits nothing, the point keeps the position it was placed at.
                pickupPoints[i].position = hit.point + Vector3.up * height;
            }
            // Hidden until OnMoveToClientStart or OnMoveToDestStart turns it on.
            pickupPoints[i].gameObject.SetActive(false);
        }

        state = new StateMachine<State>();
        state.AddState(State.Patrol, OnPatrolStart);
        state.AddState(State.GotOrder, OnGotOrderStart, OnGotOrderUpdate);
        state.AddState(State.MoveToClient, OnMoveToClientStart);
        state.AddState(State.Pick, OnPickStart, null, OnPickEnd);
        // Setting the state enters Patrol, whose start handler schedules the first order one
        // second later.
        state.CurrentState = State.Patrol;

        // Index 0 is used when no taxi was saved. This sets currentTaxiGo before the delayed first
        // order, which OnGotOrderStart needs.
        ChangeTaxi(PlayerPrefs.GetInt("CurrentTaxiIndex", 0));
    }

    public void Restart()
    {
        Application.LoadLevel(1);
    }

    void Update()
    {
        // Runs the update handler of the current state; only GotOrder has one, and it checks for
        // expiry.
        state.Update();
        adsTimer += Time.unscaledDeltaTime;
        // After more than 150 unscaled seconds, the timer resets and ShowNow is called on the
        // GBNHZshow found in the scene.
        if (adsTimer > 150)
        {
            adsTimer = 0;
            FindObjectOfType<GBNHZshow>().ShowNow();
        }
    }
    
    #region State machine
    private StateMachine<State> state;

    /// <summary>
    /// Seconds left to reach the client. OnMoveToClientStart sets it, and GameManager.Win reads it
    /// to choose the bonus.
    /// </summary>
    public int time;

    /// <summary>
    /// Counts time down once per scaled second and shows each value. Because of the post-decrement,
    /// a start of 5 shows 4, 3, 2, 1, 0 and then calls Lose, leaving time at -1. WaitForSeconds
    /// uses scaled time, so pausing stops the countdown.
    /// </summary>
    IEnumerator Timer ()
    {

        while(time-- > 0)
        {
            GameManager.Instance.timeTxt.text = time+string.Empty;
            yield return new WaitForSeconds(1);
        }
        GameManager.Instance.Lose();

    }
    void OnPatrolStart()
    {
        Debug.Log("Ожидание заказа.");
        // The wait runs in a coroutine, because the state's start handler returns at once.
        float delay = 1f; //можно задавать любую задержку или закоментить следующие строки для ускорения
        StartCoroutine(MakeOrder(delay));
        if (cbPatrol != null)
        {
            cbPatrol();
        }
    }

    IEnumerator MakeOrder(float delay)
    {
        yield return new WaitForSeconds(delay);
        state.CurrentState = State.GotOrder;
    }

    /// <summary>
    /// Tries up to 50 random points for a pickup inside the band around the taxi, then up to 50 for
    /// a drop inside the trip band around that pickup. If either search fails, it logs an error and
    /// returns to Patrol, which retries one second later.
    /// </summary>
    void OnGotOrderStart()
    {
        Debug.Log("Получен заказ");
        int maxtry = 0;
        float distSq = 0;
        order = null;
        Transform pt1 = null;
        Transform pt2 = null;
        // выбираем точку старта заказа на определённом удалении, согласно кармы такси
        while (maxtry++ < 50)
        {
            pt1 = pickupPoints[UnityEngine.Random.Range(0, pickupPoints.Length)];
            distSq = (currentTaxiGo.transform.position - pt1.position).sqrMagnitude;
            if (distSq > nextClientRangeMin*nextClientRangeMin && 
                distSq < nextClientRangeMax*nextClientRangeMax)
                break;
            // Clearing it means a failed 50th try leaves pt1 null, so the drop search is skipped.
            pt1 = null;
        }
        if (pt1 != null)
        {
            // The second search gets its own 50 tries.
            maxtry = 0;
            // выбираем точку финишаv(максимальную дальность можно задать)
            while (maxtry++ < 50)
            {
                pt2 = pickupPoints[UnityEngine.Random.Range(0, pickupPoints.Length)];
                // Squared distance avoids a square root for each try.
                distSq = (pt2.position - pt1.position).sqrMagnitude;
                // The reward is the trip length times 50/tripRangeMin, plus 50 per Prestige point
                // of the car. With the defaults, a 150-unit trip and Prestige 2 give 150 + 100 =
                // 250. The passenger count from Range(1, 10) is 1 to 9.
                if (distSq > tripRangeMin*tripRangeMin && //тут я добавил максимальную дальность, 
                    distSq < tripRangeMax*tripRangeMax)   //что бы не валило километрить через весь город, 
                {                                         //но в левел-дезайне с этим желательно разобраться самому, возможно стоит добавить ещё и минималку
                    //вычисляем сумму зар. платы в заависимости от Кармы такси
                    int r = (int)(Mathf.Sqrt(distSq) * (50f / tripRangeMin) +
                        50f * currentTaxiGo.GetComponent<Car>().Prestige);
                    //создаём заказ
                    order = new Order(pt1, pt2, 
                        UnityEngine.Random.Range(1, 10), 
                        r, orderExpireTime);

                    if (cbGotOrder != null)
                    {
                        cbGotOrder(order);
                    }
                    AudioController.Instance.PlayGotOrder();
                    // Returning skips the failure path, and the state stays GotOrder until the
                    // order is confirmed or expires.
                    return;
                }
            }
        }
        Debug.LogError("Слишком много итерации при создании заказа.");
        // Going back to Patrol schedules another attempt.
        state.CurrentState = State.Patrol; 
    }

    /// <summary>
    /// Runs each frame while waiting for confirmation; the order expires orderExpireTime seconds
    /// after it was built.
    /// </summary>
    void OnGotOrderUpdate()
    {
        if (order.isExpired)
        { //таксист не ответил в течении данного времени - отказался
            Debug.Log("Заказ не принят.");
            order = null;
            state.CurrentState = State.Patrol;
        }
    }

    void OnMoveToClientStart()
    {
        Debug.Log("Принят заказ - направляемся к клиенту");
        // Allows one second per 3 units of straight-line distance. The cast truncates the distance
        // before the integer division, so 100.9 units gives 100 / 3 = 33 seconds.
        time = (int)Vector3.Distance(currentTaxiGo.transform.position, order.pickPoint.position) / 3;
        // The cost is 75% of the reward, truncated, and is charged up front; a reward of 250 costs
        // 187.
        GameManager.Instance.Scores -= (int)(order.reward * 0.75);
        PlayerPrefs.SetInt("Scores", GameManager.Instance.Scores);
        StartCoroutine("Timer");
        // Both arrival handlers are registered now, but only the pickup point is shown; the drop
        // point stays hidden until OnMoveToDestStart.
        order.pickPoint.GetComponent<PickDrop>().RegisterArrivedCallback(OnArrivedToClient);
        order.dropPoint.GetComponent<PickDrop>().RegisterArrivedCallback(OnArrivedToDest);
        order.pickPoint.gameObject.SetActive(true);
        if (cbConfirmOrder != null)
        {
            cbConfirmOrder(order);
        }
        AudioController.Instance.PlayConfirmOrder();
    }

    /// <summary>
    /// Hides the guidance arrow and takes control away while picking up; OnPickEnd gives control
    /// back when the Pick state ends.
    /// </summary>
    void OnPickStart()
    {
        Debug.Log("Подбор клиента.");
        GameManager.Instance.arrow.SetActive(false);
        EnableTaxiModel(false);
    }

    void OnPickEnd()
    {
        order.pickPoint.gameObject.SetActive(false);
        EnableTaxiModel(true);
    }

    /// <summary>
    /// Shows the drop point, and the pickup listeners retarget the arrow to it.
    /// </summary>
    void OnMoveToDestStart() //оставил на случай расширения функционала, можно сразу везти клиента
    {
        Debug.Log("Направляемся к месту назначения.");
        order.dropPoint.gameObject.SetActive(true);
        if (cbPickedClient != null)
        {
            cbPickedClient(order);
        }
    }

    /// <summary>
    /// Moves the order's civilian to the taxi and sends it to the drop point, then notifies
    /// listeners, clears the order and returns to Patrol.
    /// </summary>
    void OnDropStart()
    {
        order.civilian.transform.position = currentTaxiGo.transform.position;
        order.civilian.MoveOut(order.dropPoint.position);
        order.dropPoint.gameObject.SetActive(false);
        EnableTaxiModel(false);
        if (cbDroppedClient != null)
        {
            cbDroppedClient(order);
        }
        order = null;
        state.CurrentState = State.Patrol;
        EnableTaxiModel(true);
    }

    /// <summary>
    /// The trigger calls this every physics step while the taxi is inside. It wins only once the
    /// car's speed drops below 0.4, so driving through without stopping does nothing.
    /// </summary>
    void OnArrivedToClient()
    {
        if (currentTaxiGo.GetComponent<RCCCarControllerV2>().speed < 0.4f ) {

            Debug.Log("Подъехали к месту");
            GameManager.Instance.Win(order.reward);

        }
    }

    void OnArrivedToDest()
    {
        if (currentTaxiGo.GetComponent<RCCCarControllerV2>().speed < 0.4f)
        {
            Debug.Log("Подъехали к месту назначения.");
            // Unregistering before the state change stops later stay events from calling this
            // again.
            order.dropPoint.GetComponent<PickDrop>().UnregisterArrivedCallback(OnArrivedToDest);
            state.CurrentState = State.Drop;
        }
    }

    /// <summary>
    /// Moves on to MoveToDest once the passenger is aboard.
    /// </summary>
    void OnCivilianPickup()
    {
        Debug.Log("Подобран клиент.");
        state.CurrentState = State.MoveToDest;
    }
    #endregion
    #region Button callbacks

    /// <summary>
    /// Ignored outside GotOrder. Scores must cover 75% of the reward, compared without truncation,
    /// so a reward of 250 needs at least 187.5. Otherwise it opens the earn-money panel and turns
    /// off steering-wheel input.
    /// </summary>
    public void ButtonConfirmOrder()
    {
        if (state.CurrentState == State.GotOrder)
        {
            if(GameManager.Instance.Scores >= order.reward*0.75)
            {

                state.CurrentState = State.MoveToClient;
            }
            else
            {
                GameManager.Instance.panelEarnMissingMoney.SetActive(true);
                DrivingWeel(false);
            }
        }
    }

    /// <summary>
    /// Goes through the Scores setter, which saves the score and refreshes the labels.
    /// </summary>
    public void AddScore (int amount)
    {
        GameManager.Instance.Scores += amount;

    }

    /// <summary>
    /// Respawns the saved taxi at spawnPoint instead of where it is; OutOfMap calls this when the
    /// car leaves the map.
    /// </summary>
    public void ButtonRestart()
    {
        ChangeTaxi(PlayerPrefs.GetInt("CurrentTaxiIndex", 0),true);
    }
    #endregion

    /// <summary>
    /// Replaces the taxi with the Storage prefab at index and saves the index. The new car takes
    /// the old car's pose, or spawnPoint's on the first call or when restart is true. Destroy is
    /// deferred until the end of the frame, so the old transform can still be read after it.
    /// </summary>
    public void ChangeTaxi (int index, bool restart = false)
    {
        
        Transform t = spawnPoint;
        // Запоминаем позицию старого такси и удаляем его
        if (currentTaxiGo != null)
        {
            currentTaxiGo.GetComponent<RCCCarControllerV2>().canControl = false;
            if (!restart)
            {
                t = currentTaxiGo.transform;
            }
            Destroy(currentTaxiGo);
        }

        // Создаем новое такси и переносим на него управление.
        PlayerPrefs.SetInt("CurrentTaxiIndex", index);
        currentTaxiGo = Instantiate(Storage.Instance.GetTaxiByIndex(index));
        currentTaxiGo.name = Storage.Instance.GetTaxiByIndex(index).name;
        // The Player tag lets Map find the car and lets PickDrop and OutOfMap recognise it.
        currentTaxiGo.tag = "Player";
        currentTaxiGo.transform.position = t.position;
        currentTaxiGo.transform.rotation = t.rotation;

        currentTaxiGo.GetComponent<Rigidbody>().isKinematic = false;
        currentTaxiGo.GetComponent<RCCCarControllerV2>().enabled = true;
        currentTaxiGo.GetComponent<RCCCarControllerV2>().canControl = true;
        DrivingWeel(true);
        currentTaxiGo.SetActive(true);
        // Points the chase camera at the new car.
        rccCarCamera.playerCar = currentTaxiGo.transform;
    }

    public void DrivingWeel(bool b)
    {
        currentTaxiGo.GetComponent<RCCCarControllerV2>().steeringWheelControl = b;
    }
    /// <summary>
    /// Turns player control of the taxi on or off; the mobile controller flags change only when
    /// mobile input is on. Does nothing if there is no taxi.
    /// </summary>
    public void EnableTaxiModel(bool enable = true)
    {
        if (currentTaxiGo != null)
        {
            currentTaxiGo.GetComponent<RCCCarControllerV2>().canControl = enable;

            if (GameManager.Instance.isMobileInput)
            {
                currentTaxiGo.GetComponent<RCCCarControllerV2>().mobileController = enable;
                currentTaxiGo.GetComponent<RCCCarControllerV2>().steeringWheelControl = enable;
            }

        }
    }

	/// <summary>
	/// Gives the pickup position for the minimap only while heading to the client; otherwise it
	/// returns false with Vector3.zero.
	/// </summary>
	public bool GetPickPoint(out Vector3 point)
	{
		point = Vector3.zero;
		if (state.CurrentState == State.MoveToClient)
		{
			point = order.pickPoint.position;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gives the drop position only in MoveToDest; otherwise it returns false with Vector3.zero.
	/// </summary>
	public bool GetDropPoint(out Vector3 point)
	{
		point = Vector3.zero;
		if (state.CurrentState == State.MoveToDest)
		{
			point = order.dropPoint.position;
			return true;
		}
		return false;
	}
}
