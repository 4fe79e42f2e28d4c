/*
 * Each test starts from empty preferences and a freshly booted menu, then feeds the player's
 * commands to Program.Command. The commands click a path, wait some seconds, or drive to an x and
 * z at a speed. The tests then check the scene, the saved preferences and what was printed. Run
 * sends Console.Out to a StringWriter while commands run, so sounds, adverts and analytics become
 * strings to assert on. Its finally block puts the console back even when a command throws. Engine
 * state and the preferences file are shared statics, so the assembly attribute turns off parallel
 * runs, and tests that call Program.Boot again check what a relaunch keeps.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the start program's scenes on the engine stand-in, as a player types the commands.
public class GameTests
{
    /// <summary>
    /// Command prefixes end in a slash so that a button name can be appended, as in Levels +
    /// "btnLevel1"; Confirm is a whole command that presses the order panel's confirm button.
    /// </summary>
    const string Levels = "click Canvas/PopupLevels/PanelLevels/";
    const string Shop = "click Canvas/PopupShop/";
    const string Confirm = "click Canvas/OrderScreen/Panel/OrderPanel/btnConfirm";

    /// <summary>
    /// xUnit builds a new instance for every test, so each test begins here. Preferences are
    /// cleared before Boot so the launch writes its defaults into an empty store, which the first
    /// test checks (levelMax 6, sound 1).
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Program.Boot();
    }

    /// <summary>
    /// Commands run in the given order, and the result is everything they printed together, so one
    /// Run can check a sound from its last command or an advert that appeared during a wait.
    /// </summary>
    static string Run(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { foreach (var command in commands) Program.Command(command); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// Goes from the menu to level 1, then through the shop into play. The final 1.1-second wait
    /// passes the arrival of the first order, so afterwards GameController.Instance.order is set.
    /// </summary>
    static string Round()
    {
        return Run("click Canvas/PopupMainMenu/btnStart", Levels + "btnLevel1", "wait 0.1", Shop + "btnPlay", "wait 1.1");
    }

    /// <summary>
    /// Drives to the pickup's x and z and ignores its height; the default speed of 0 means arriving
    /// at a standstill, which is what counts as stopping for the client.
    /// </summary>
    static string DriveToPickup(float speed = 0)
    {
        var point = GameController.Instance.order.pickPoint.position;
        return Run("drive " + point.x + " " + point.z + " " + speed);
    }

    static GameObject Find(string path) { return GameObject.Find(path); }
    static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// The running game's score, read from GameManager rather than from PlayerPrefs.
    /// </summary>
    static int Scores { get { return GameManager.Instance.Scores; } }

    [Fact]
    public void LaunchWritesDefaultsAndBuildsLevelButtonsWhereStarsOpenTheNextLevel()
    {
        // Level 1 is finished with two stars before a second launch, so level 2 opens and shows
        // its number, while level 3 stays locked with empty text and a disabled button.
        PlayerPrefs.SetInt("levelStars1", 2);
        Program.Boot();
        Run("click Canvas/PopupMainMenu/btnStart");
        Assert.Equal(6, PlayerPrefs.GetInt("levelMax"));
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
        Assert.Equal(6, Find("Canvas/PopupLevels/PanelLevels").transform.childCount);
        // GameObject.Find returns only active objects, so Null means the third star is hidden or
        // absent.
        Assert.NotNull(Find("btnLevel1/Star2"));
        Assert.Null(Find("btnLevel1/Star3"));
        Assert.Equal("2", TextOf("btnLevel2/Text"));
        Assert.Equal("", TextOf("btnLevel3/Text"));
        Assert.False(Find("btnLevel3").GetComponent<Button>().enabled);
    }

    [Fact]
    public void StartShowsLevelsButWithOneLevelLoadsTheGameAtOnce()
    {
        Run("click Canvas/PopupMainMenu/btnStart");
        Assert.NotNull(Find("Canvas/PopupLevels"));
        var menu = UnityEngine.Object.FindObjectOfType<MenuManager>();
        // Lowering LevelMax to 1 and reloading the preferences leaves one level, so the next Start
        // skips the level list and loads the game with levelCurrent 1.
        menu.LevelMax = 1;
        menu.PlayerPrefsLoad();
        Run("click Canvas/PopupLevels/btnBack", "click Canvas/PopupMainMenu/btnStart");
        Assert.NotNull(GameManager.Instance);
        Assert.Equal(1, PlayerPrefs.GetInt("levelCurrent"));
    }

    [Fact]
    public void ALockedLevelCannotBeChosenAndAnOpenOneLoadsTheGame()
    {
        Run("click Canvas/PopupMainMenu/btnStart");
        // The locked level 2 button prints a refusal and loads nothing.
        Assert.Contains("cannot be clicked", Run(Levels + "btnLevel2"));
        Assert.Null(GameManager.Instance);
        Run(Levels + "btnLevel1");
        Assert.Equal(1, PlayerPrefs.GetInt("levelCurrent"));
        Assert.NotNull(GameManager.Instance);
        Program.Boot();
        // Calling btnLevel directly bypasses the disabled button, so even locked level 3 is saved
        // as levelCurrent, and after the short wait the game is running.
        UnityEngine.Object.FindObjectOfType<MenuManager>().btnLevel(3);
        Run("wait 0.02");
        Assert.Equal(3, PlayerPrefs.GetInt("levelCurrent"));
        Assert.NotNull(GameManager.Instance);
    }

    [Fact]
    public void SoundSwitchIsSavedAndFollowedByTheGameScene()
    {
        // Switching sound off saves 0, disables the menu camera's listener and swaps the sprite; a
        // relaunch and the game scene both follow the saved value.
        Run("click Canvas/PopupMainMenu/btnSound");
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        Assert.False(Find("Main Camera").GetComponent<AudioListener>().enabled);
        Assert.Equal("SoundOff", Find("btnSound").GetComponent<Image>().sprite.name);
        Program.Boot();
        Assert.False(Find("Main Camera").GetComponent<AudioListener>().enabled);
        Assert.Equal("SoundOff", Find("btnSound").GetComponent<Image>().sprite.name);
        Round();
        Assert.False(GameManager.Instance.cameraAudioListener.enabled);
    }

    [Fact]
    public void QuitEndsTheProgramAndTheSiteButtonOpensTheAddress()
    {
        Assert.Contains("Open URL: http://localhost/taxi", Run("click Canvas/PopupMainMenu/btnSite"));
        Run("click Canvas/PopupMainMenu/btnQuit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void CheatsAreHiddenAndAddMoneyOrDeleteAllSavedData()
    {
        // The cheat buttons are not active, so their methods are called on MenuManager directly:
        // GreedIsGood saves a score of 50000, and PPDeleter deletes every preference and requests
        // a quit.
        Assert.Null(Find("btnAddMoney"));
        Assert.Null(Find("btnDelPP"));
        var menu = UnityEngine.Object.FindObjectOfType<MenuManager>();
        menu.GreedIsGood();
        Assert.Equal(50000, PlayerPrefs.GetInt("Scores"));
        menu.PPDeleter();
        Assert.False(PlayerPrefs.HasKey("Scores"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void MenuCameraWandersNearItsStartAndTheWorldIsCreated()
    {
        Assert.NotNull(Find("City(Clone)"));
        var camera = Find("Main Camera").transform;
        var start = camera.position;
        // After three seconds the menu camera has moved, but by at most 0.5 from its start.
        Run("wait 3");
        Assert.NotEqual(0, Vector3.Distance(start, camera.position));
        Assert.True(Vector3.Distance(start, camera.position) <= 0.5f);
    }

    [Fact]
    public void TheGameOpensPausedInTheShopWhereResumeGoesBackToTheMenu()
    {
        Run("click Canvas/PopupMainMenu/btnStart", Levels + "btnLevel1", "wait 0.1");
        // The game scene opens with time stopped and the shop showing, and while paused the drive
        // command reports no control.
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Find("Canvas/PopupShop"));
        Assert.Contains("no control", Run("drive 10 10 5"));
        // Back from the shop leads to the pause popup, whose resume here returns to the menu;
        // pressing Play in the shop, inside Round, sets timeScale back to 1.
        Run(Shop + "btnBack", "click Canvas/PopupPause/btnResume");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<MenuManager>());
        Round();
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(Find("Canvas/OrderScreen"));
        Assert.DoesNotContain("no control", Run("drive 10 10 5"));
    }

    [Fact]
    public void ShopBrowsesTheCarsWithWrapAround()
    {
        Run("click Canvas/PopupMainMenu/btnStart", Levels + "btnLevel1", "wait 0.1");
        Assert.Equal("Yellow cab", TextOf("PopupShop/Name"));
        Assert.NotNull(Find("PopupShop/btnPlay"));
        Assert.Equal("0.40", (Find("speedBar/Fill").GetComponent<Image>().fillAmount).ToString("F2"));
        // Previous on the first car wraps to Limousine at 8000, which is not owned, so neither an
        // upgrade button nor Play shows; Next wraps back to the first car and plays the click
        // sound.
        Run(Shop + "btnPrevious");
        Assert.Equal("Limousine", TextOf("PopupShop/Name"));
        Assert.Equal("8000", TextOf("CarPrice/Text"));
        Assert.Null(Find("speedBar/btnUpgrade"));
        Assert.Null(Find("PopupShop/btnPlay"));
        Assert.Contains("Sound: ClickSound", Run(Shop + "btnNext"));
        Assert.Equal("Yellow cab", TextOf("PopupShop/Name"));
    }

    [Fact]
    public void BuyingTakesThePriceThenAnAdvertOrRefusesWithoutEnoughScore()
    {
        Run("click Canvas/PopupMainMenu/btnStart", Levels + "btnLevel1", "wait 0.1", Shop + "btnNext");
        // The score starts at 10000, so the second car costs 3000; ownership is saved per car
        // index, as in Taxi_1_owned.
        Assert.Contains("Sound: buyCar", Run(Shop + "btnBuy"));
        Assert.Equal(7000, Scores);
        Assert.Equal(1, PlayerPrefs.GetInt("Taxi_1_owned"));
        // The advert comes more than 4.3 and at most 4.6 seconds after the purchase.
        Assert.DoesNotContain("Advert", Run("wait 4.3"));
        Assert.Contains("Advert shown", Run("wait 0.3"));
        // The third car costs more than the remaining 7000, so the purchase is refused with a
        // sound, and nothing is taken or saved.
        Assert.Contains("Sound: notEnoughMoney", Run(Shop + "btnNext", Shop + "btnBuy"));
        Assert.Equal(7000, Scores);
        Assert.False(PlayerPrefs.HasKey("Taxi_2_owned"));
    }

    [Fact]
    public void UpgradesCostTheirPriceStopAtSevenAndEveryThirdBringsAnAdvert()
    {
        Run("click Canvas/PopupMainMenu/btnStart", Levels + "btnLevel1", "wait 0.1");
        Run(Shop + "speedBar/btnUpgrade", Shop + "speedBar/btnUpgrade");
        // Two speed upgrades take 400, or 200 each. They raise the saved level from 0 to 2 and the
        // bar from 0.40 to 0.50, which is 0.05 a level.
        Assert.Equal(9600, Scores);
        Assert.Equal(2, PlayerPrefs.GetInt("Taxi_0_speed"));
        Assert.Equal("0.50", (Find("speedBar/Fill").GetComponent<Image>().fillAmount).ToString("F2"));
        // Two upgrades bring no advert within 5 seconds; the third one does.
        Assert.DoesNotContain("Advert", Run("wait 5"));
        Run(Shop + "speedBar/btnUpgrade");
        Assert.Contains("Advert shown", Run("wait 5"));
        // Four more upgrades reach level 7, where the button disappears. A further direct Upgrade
        // of speed, and one of a bar name the car lacks, take nothing, leaving 10000 - 7 * 200 =
        // 8600.
        for (int i = 0; i < 4; i++) Run(Shop + "speedBar/btnUpgrade");
        Assert.Null(Find("speedBar/btnUpgrade"));
        Storage.Instance.Upgrade("speed");
        Storage.Instance.Upgrade("wings");
        Assert.Equal(10000 - 7 * 200, Scores);
        Assert.Equal(7, PlayerPrefs.GetInt("Taxi_0_speed"));
    }

    [Fact]
    public void TheChosenCarIsSavedAndSpawnedWithItsUpgradesOnTheNextLaunch()
    {
        // Buying the second car, upgrading its brakes and pressing Play saves it as the current
        // car; after a relaunch the spawned taxi is that car, with the brake torque of its saved
        // upgrade.
        Run("click Canvas/PopupMainMenu/btnStart", Levels + "btnLevel1", "wait 0.1", Shop + "btnNext", Shop + "btnBuy", Shop + "brakeBar/btnUpgrade", Shop + "btnPlay");
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentTaxiIndex"));
        Program.Boot();
        Round();
        var taxi = GameController.Instance.currentTaxiGo;
        Assert.Equal("City cab", taxi.GetComponent<Car>().nameInShop);
        Assert.Equal(4.5f, taxi.GetComponent<RCCCarControllerV2>().brakeTorque);
    }

    [Fact]
    public void AnOrderArrivesASecondAfterPatrolAndExpiresUnconfirmedAfterTenSeconds()
    {
        Assert.Contains("Sound: gotOrder", Round());
        var order = GameController.Instance.order;
        float trip = Vector3.Distance(order.pickPoint.position, order.dropPoint.position);
        // The reward is the pickup-to-drop distance plus 50 times 1, truncated: a trip of 123.7
        // gives 173, and the cost shown is 75 percent of that, truncated, so 129.
        Assert.Equal((int)(trip + 50 * 1f), order.reward);
        Assert.Equal(order.pickPoint.GetComponent<PickDrop>().address + "\n order cost: " + (int)(order.reward * 0.75)
            + "\n order reward: " + order.reward, TextOf("OrderPanel/OrderText"));
        // An unconfirmed order expires between 9.5 and 10.5 seconds after it arrives, printing the
        // expiry message and closing the panel; 1.1 seconds later a new order object has replaced
        // it.
        Assert.DoesNotContain("Заказ не принят", Run("wait 9.5"));
        Assert.Contains("Заказ не принят", Run("wait 1"));
        Assert.Null(Find("OrderPanel"));
        Run("wait 1.1");
        Assert.NotSame(order, GameController.Instance.order);
    }

    [Fact]
    public void ConfirmingTakesTheDepositStartsTheCountdownAndPointsAtThePickup()
    {
        Round();
        var order = GameController.Instance.order;
        var taxi = GameController.Instance.currentTaxiGo.transform;
        // The cast applies to the distance before the division, so a distance of 100.9 gives 100 /
        // 3 = 33, and right after confirming the timer shows one less, 32.
        int time = (int)Vector3.Distance(taxi.position, order.pickPoint.position) / 3;
        Assert.Contains("Sound: confirmOrder", Run(Confirm));
        // Confirming takes the 75 percent cost at once and saves the new score.
        Assert.Equal(10000 - (int)(order.reward * 0.75), Scores);
        Assert.Equal(Scores, PlayerPrefs.GetInt("Scores"));
        Assert.Equal((time - 1).ToString(), TextOf("Panel/Time"));
        Assert.True(order.pickPoint.gameObject.activeSelf);
        Run("wait 0.1");
        var way = order.pickPoint.position - Find("Arrow").transform.position;
        // After a moment the arrow's yaw matches the direction to the pickup, compared to two
        // decimal places.
        Assert.Equal(Quaternion.LookRotation(way).eulerAngles.y, Find("Arrow").transform.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void WithoutEnoughScoreConfirmOpensTheTopUpPanelAndStopsSteering()
    {
        Round();
        // With 10 points the cost cannot be paid, so confirming opens the top-up panel, turns off
        // steering and shows no arrow; Earn adds 1000, after which confirming goes through.
        GameManager.Instance.Scores = 10;
        Run(Confirm);
        Assert.NotNull(Find("PanelEarnMissingMoney"));
        Assert.False(GameController.Instance.currentTaxiGo.GetComponent<RCCCarControllerV2>().steeringWheelControl);
        Assert.Null(Find("Arrow"));
        Run("click PanelEarnMissingMoney/btnEarn");
        Assert.Equal(1010, Scores);
        Run(Confirm);
        Assert.NotNull(Find("Arrow"));
    }

    [Fact]
    public void StoppingAtThePickupWinsAQuarterMoreButDrivingThroughDoesNot()
    {
        Round();
        Run(Confirm);
        int reward = GameController.Instance.order.reward, before = Scores;
        // Passing the pickup at speed 5 wins nothing. Arriving at rest wins the reward plus a
        // truncated quarter, so 200 gives 250, while the popup shows only the base reward and time
        // stops.
        DriveToPickup(5);
        Assert.Null(Find("PopupWin"));
        var output = DriveToPickup();
        Assert.Equal(before + reward + (int)(0.25 * reward), Scores);
        Assert.Contains("Analytics: User Win = " + Scores, output);
        Assert.Equal("Earn: " + reward, TextOf("PopupWin/Earn"));
        Assert.Equal("Time: " + GameManager.Instance.timeTxt.text, TextOf("PopupWin/Time"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void ArrivingWithTenSecondsOrLessLeftWinsTwiceTheReward()
    {
        Round();
        Run(Confirm);
        int reward = GameController.Instance.order.reward, before = Scores;
        // With the countdown set to 10, arriving pays exactly twice the reward, so 200 gives 400,
        // with no quarter bonus on top.
        GameController.Instance.time = 10;
        DriveToPickup();
        Assert.Equal(before + 2 * reward, Scores);
    }

    [Fact]
    public void WhenTheCountdownRunsOutTheRoundIsLost()
    {
        Round();
        Run(Confirm);
        // Waiting out exactly the countdown is not yet a loss; within 5 more seconds the lose
        // popup appears and the order screen is gone.
        Run("wait " + GameController.Instance.time);
        Assert.Null(Find("PopupLose"));
        Run("wait 5");
        Assert.NotNull(Find("PopupLose"));
        Assert.Null(Find("Canvas/OrderScreen"));
    }

    [Fact]
    public void PausingStopsTimeAndEveryThirdPauseShowsAnAdvert()
    {
        Round();
        // The first pause shows no advert and the second does; while paused, drive reports no
        // control, and resume restores timeScale 1.
        Assert.DoesNotContain("Advert", Run("click OrderScreen/Panel/PauseButton"));
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("no control", Run("drive 10 10 5"));
        Run("click PopupPause/btnResume");
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("Advert shown", Run("click OrderScreen/Panel/PauseButton"));
    }

    [Fact]
    public void AnAdvertComesEvery150SecondsOfRealTime()
    {
        Round();
        // The advert timer keeps running while the game is paused: 147 seconds bring none, and 2
        // more bring one.
        Run("click OrderScreen/Panel/PauseButton");
        Assert.DoesNotContain("Advert", Run("wait 147"));
        Assert.Contains("Advert shown", Run("wait 2"));
    }

    [Fact]
    public void RestartReloadsTheRoundMenuLoadsTheMenuAndLeavingTheMapRespawns()
    {
        Round();
        // Driving to an x of 330 leaves the map, and the taxi is put back at (0, 0.5, 0).
        Run("drive 330 0 5");
        Assert.Equal(new Vector3(0, 0.5f, 0), GameController.Instance.currentTaxiGo.transform.position);
        Run(Confirm);
        DriveToPickup();
        var manager = GameManager.Instance;
        // Restarting from the win popup and from the lose popup each builds a new GameManager with
        // the shop open again; Back and then Menu in the pause popup return to the menu scene.
        Run("click PopupWin/btnRestart", "wait 0.1");
        Assert.NotSame(manager, GameManager.Instance);
        Assert.NotNull(Find("Canvas/PopupShop"));
        Run(Shop + "btnPlay");
        GameManager.Instance.Lose();
        manager = GameManager.Instance;
        Run("click PopupLose/btnRestart", "wait 0.1");
        Assert.NotSame(manager, GameManager.Instance);
        Run(Shop + "btnBack", "click PopupPause/btnMenu");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<MenuManager>());
    }

    [Fact]
    public void TheMapShowsTheTaxiAndThePickupWhileDrivingToTheClient()
    {
        Round();
        Run("click OrderScreen/Panel/btnMap", "drive 100 -60 5", "wait 0.1");
        var map = UnityEngine.Object.FindObjectOfType<Map>();
        // The map is drawn at half scale, with x and z becoming x and y, so the taxi at (100, -60)
        // gives an icon at (50, -30), turned to 329 degrees and compared to whole degrees. The
        // pickup icon appears only after confirming.
        Assert.Equal(new Vector3(50, -30, 0), map.playerIcon.localPosition);
        Assert.Equal(90 + 360 - 121, map.playerIcon.localRotation.eulerAngles.z, 0);
        Assert.Null(Find("Map/PickIcon"));
        Run(Confirm, "wait 0.1");
        var pick = GameController.Instance.order.pickPoint.position;
        Assert.Equal(new Vector3(pick.x / 2, pick.z / 2, 0), map.pickIcon.localPosition);
    }

    [Fact]
    public void TheRedDotBlinksWithoutAnOrderAndTheOrderPanelUntilConfirmed()
    {
        Run("click Canvas/PopupMainMenu/btnStart", Levels + "btnLevel1", "wait 0.1", Shop + "btnPlay");
        var dot = Find("Panel/RedDot").GetComponent<Image>();
        // With no order the red dot blinks, on at 0.3 seconds and off at 0.6. Once an order
        // arrives, the order panel blinks half a second apart until confirming leaves it lit.
        Run("wait 0.3");
        Assert.True(dot.enabled);
        Run("wait 0.3");
        Assert.False(dot.enabled);
        Run("wait 0.5");
        var panel = Find("Panel/OrderPanel").GetComponent<Image>();
        Assert.True(panel.enabled);
        Run("wait 0.5");
        Assert.False(panel.enabled);
        Run(Confirm, "wait 2");
        Assert.True(panel.enabled);
    }
}
