/*
 * Holds the HUD and popup references, the saved score, and the handlers for pause, restart, menu,
 * win and lose. Start loads Scores from PlayerPrefs and registers the order callbacks on
 * GameController, which then drive the order panel, the blinking red dot and the arrow target. Win
 * and Lose freeze time with timeScale 0; the scene-loading buttons set it back to 1 first.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameManager : MonoBehaviour
{
	[Header("Debug")]
	public bool isDebug = true;
	/// <summary>
	/// Starting score when nothing is saved under Scores.
	/// </summary>
	public int defaultScore=10000;
    [Header("GUI")]
    public GameObject popupPause;
    public GameObject popupWin;
    public GameObject popupLose;
    public GameObject popupShop;
    public GameObject popupMap;
    public GameObject orderScreen;
    public GameObject controlsPanel;
    public GameObject[] starsEnabled;
    public GameObject[] starsDisabled;
	public Text textScores;
	public Text textShopScores;

    public GameObject arrow;
	public Text timeTxt;
	public Text earnMoneyTxt;
	public Text winTimeTxt;
	public GameObject panelEarnMissingMoney;

	private int scores;
    [Header("Main Camera")]
    public Camera cameraMain;
    public AudioListener cameraAudioListener;

    [Header("Sounds")]
    public AudioSource soundEffects;
    public AudioSource music;

    [Header("Order Screen")]
	public GameObject redDot;
	public GameObject orderPanel;
	public Text orderText;

	private bool isStart = true;

	public bool isMobileInput;

    /// <summary>
    /// Every assignment saves the score to PlayerPrefs and rewrites both score labels, so both
    /// labels must be assigned before Start sets it.
    /// </summary>
    public int Scores
	{
		get { return scores; }
		set
		{
			scores = value;
			PlayerPrefs.SetInt("Scores",scores);
			textScores.text = scores.ToString();
			textShopScores.text = scores.ToString();
		}
	}

	private static GameManager instance; //синглтон
	[SerializeField]
	[Header("Static objects prefabs")]
	private GameObject[] staticObjects;

	/// <summary>
	/// Finds the scene's GameManager on first access and caches it.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<GameManager>();
			}
			return instance;
		}
	}

    public void OpenGameURL(string sURL)
    {
        Application.OpenURL(sURL);
    }

    public void ButtonRestart()
    {
        Time.timeScale = 1.0f;
        Application.LoadLevel("Game");
    }



    /// <summary>
    /// Plays the AudioSource on the scene object with that name; the object must exist and have
    /// one.
    /// </summary>
    public void SoundPlay (string s)
    {
        GameObject.Find(s).GetComponent<AudioSource>().Play();
    }

    public void ButtonMainMenu()
    {
        Time.timeScale = 1.0f;
        Application.LoadLevel("Menu");
    }
	int pauseAds;
    /// <summary>
    /// Each pause bumps pauseAds. The third pause takes it past 2, calls ShowNow on the scene's
    /// GBNHZshow and resets the count to 0.
    /// </summary>
    public void ButtonPause(bool pauseOn)
    {
        if (pauseOn)
        {
            Time.timeScale = 0f;
            popupPause.SetActive(true);
			pauseAds+=1;
			if (pauseAds >2)
			{
				pauseAds = 0;
				FindObjectOfType<GBNHZshow>().ShowNow();
			}

        }
        else
        {
            Time.timeScale = 1.0f;
            popupPause.SetActive(false);
        }
        // Player control is off while paused and back on when unpaused.
        GameController.Instance.EnableTaxiModel(!pauseOn);
    }
	/// <summary>
	/// Same as ButtonPause, but without the counter.
	/// </summary>
	public void ButtonPauseNoAds(bool pauseOn)
	{
		if (pauseOn)
		{
			Time.timeScale = 0f;
			popupPause.SetActive(true);
		}
		else
		{
			Time.timeScale = 1.0f;
			popupPause.SetActive(false);
		}
		GameController.Instance.EnableTaxiModel(!pauseOn);
	}


    /// <summary>
    /// With more than 10 seconds left, the score gains the reward plus a truncated quarter (250
    /// gives 312); otherwise it gains twice the reward (500). The label shows only the base reward.
    /// </summary>
    public void Win (int reward)
    {
        Time.timeScale = 0f;

        GameController.Instance.currentTaxiGo.GetComponent<RCCCarControllerV2> ().steeringWheelControl = false;
		if (GameController.Instance.time > 10) {
			Scores += reward + (int)(0.25*reward);
		}
		else {
			Scores += reward + reward;
		}

        popupWin.SetActive(true);
        orderScreen.SetActive(false);
        controlsPanel.SetActive(false);
		earnMoneyTxt.text = "Earn: " + reward.ToString();
		// Copies the countdown label as it stood when the player won.
		winTimeTxt.text = "Time: " + timeTxt.text;
		// Sends the new total under the "User Win" key through LANRIDORFlurry.
		LANRIDORFlurry.Instance.pSetEventKeyVal("User Win",Scores.ToString());
    }

    public void Lose ()
    {
        Time.timeScale = 0f;
        popupLose.SetActive(true);
        orderScreen.SetActive(false);
        controlsPanel.SetActive(false);

		GameController.Instance.DrivingWeel (false);

        // Показываем меню проигрыша.
    }
	/// <summary>
	/// Spawns staticObjects only when isDebug is off. Doing it in Awake means they exist before any
	/// Start runs.
	/// </summary>
	void Awake()
	{
		if (!isDebug) {
			foreach (var item in staticObjects) {
				Instantiate(item);
			}
		}
	}
    void Start()
	{
        // The audio listener stays on unless the saved "sound" value is something other than 1;
        // the default is 1.
        cameraAudioListener.enabled = PlayerPrefs.GetInt("sound",1) == 1? true : false;
        Time.timeScale = 1.0f;
		// Falls back to defaultScore, and the setter writes the value straight back to
		// PlayerPrefs.
		Scores = PlayerPrefs.GetInt("Scores",defaultScore);
        GameController.Instance.RegisterOnPatrolCallback(OnNoOrder);
        GameController.Instance.RegisterOnGotOrderCallback(OnGotOrder);
        GameController.Instance.RegisterOnConfirmOrderCallback(OnConfirmOrder);
        GameController.Instance.RegisterOnPickedClientCallback(OnPickedClient);
        GameController.Instance.RegisterOnDroppedClientCallback(OnDroppedClient);
        // Sets the no-order HUD now, because the Patrol callback in GameController.Start may have
        // fired before these registrations.
        OnNoOrder();
		isStart = true;
		pauseAds = 0;

    }

	/// <summary>
	/// While isStart is true and the score label is active, invokes the OrderScreen pause button
	/// and then the PopupPause shop button every frame, until PlayButton clears isStart.
	/// </summary>
	void Update()
	{
		if (isStart && textScores.isActiveAndEnabled )
		{
			transform.Find("OrderScreen/Panel/PauseButton").GetComponent<Button>().onClick.Invoke();
			transform.Find("PopupPause/btnShop").GetComponent<Button>().onClick.Invoke();
		}
	}
	/// <summary>
	/// Before PlayButton has been pressed, this returns to the main menu instead of resuming.
	/// </summary>
	public void ResumeButton()
	{
		if (isStart) {

			ButtonMainMenu ();
		}
	}

	public void PlayButton()
	{
		isStart = false;
	}
	#region Game callbacks
	/// <summary>
	/// With no order, the order panel is hidden and the red dot blinks.
	/// </summary>
	void OnNoOrder()
	{
		orderPanel.SetActive(false);
		redDot.SetActive(true);
        redDot.GetComponent<BlinkUI>().IsBlinking = true;
        arrow.SetActive(false);
    }

	/// <summary>
	/// The cost line truncates 75% of the reward, the same amount OnMoveToClientStart charges.
	/// </summary>
	void OnGotOrder(Order order)
	{
		orderText.text = 
			order.pickPoint.GetComponent<PickDrop>().address
			+"\n order cost: "+ (int)(GameController.Instance.order.reward*0.75)
			+"\n order reward: "+ GameController.Instance.order.reward;
        orderPanel.SetActive(true);
        orderPanel.GetComponent<BlinkUI>().IsBlinking = true;
        redDot.SetActive(false);
        arrow.SetActive(false);
    }

    void OnConfirmOrder(Order order)
    {
		redDot.SetActive(false);
		orderPanel.SetActive(true);
        // Stopping the blink re-enables the panel's graphics, so it stays visible.
        orderPanel.GetComponent<BlinkUI>().IsBlinking = false;
        arrow.SetActive(true);
        arrow.GetComponent<Arrow>().target = order.pickPoint;
    }

    /// <summary>
    /// After pickup, the text switches to the drop address and the arrow to the drop point.
    /// </summary>
    void OnPickedClient(Order order)
    {
        orderText.text = order.passangersNum.ToString() + " hungry and angry people(s) wait their order \n" 
			+ order.dropPoint.GetComponent<PickDrop>().address;
        arrow.SetActive(true);
        arrow.GetComponent<Arrow>().target = order.dropPoint;
    }

    /// <summary>
    /// Dropping the client ends the round with a win for the order's reward.
    /// </summary>
    void OnDroppedClient(Order order)
    {
        arrow.SetActive(false);

        Win(order.reward);
    }
	#endregion
}
