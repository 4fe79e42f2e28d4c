/*
 * Builds the Menu and Game scenes the way the engine's scene loading expects. Register adds both
 * builders, and Engine.LoadScene later calls one of them to create each object, set its fields and
 * wire its buttons. Node, Label and Btn create objects under a parent, Set writes fields by
 * reflection, and Box adds a trigger or a solid collider. Prefabs and closed popups are created
 * inactive, so the engine neither wakes nor starts them until something switches them on. A
 * button's calls run on click in the order they were given.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes in code, as the engine would load them: objects, their fields and the
/// buttons' listeners. Art and sounds are blank placeholders.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Menu is added first, so it is scene index 0 and Game is index 1.
        Engine.AddScene("Menu", Menu);
        Engine.AddScene("Game", Game);
    }

    static void Menu()
    {
        var camera = Node("Main Camera", null, true, typeof(Camera), typeof(AudioListener), typeof(CameraShake));
        var prefabs = Node("Prefabs", null, false);
        // InitMenuWorld's objects field gets the City object, built under the inactive prefab
        // holder.
        Set(Node("World", null).AddComponent<InitMenuWorld>(), "objects", new[] { Node("City", prefabs) });

        var canvas = Node("Canvas", null);
        var menu = canvas.AddComponent<MenuManager>();
        menu.LevelMax = 6;
        menu.cameraMain = camera.GetComponent<Camera>();
        menu.cameraAudioListener = camera.GetComponent<AudioListener>();
        menu.soundEnabled = new Sprite { name = "SoundOn" };
        menu.soundDisabled = new Sprite { name = "SoundOff" };
        // The main menu starts shown, and the level list and options popup start hidden.
        var main = menu.popupMainMenu = Node("PopupMainMenu", canvas);
        var levels = menu.popupLevels = Node("PopupLevels", canvas, false);
        menu.popupOptions = Node("PopupOptions", canvas, false);
        menu.textLoading = Label("TextLoading", canvas, "Loading...", false).gameObject;
        menu.textLoadingLevel = Label("TextLoadingLevel", canvas, "Loading level...", false).gameObject;

        // Each tuple is a target, the name of the method to call on it and an argument, or null
        // for none.
        Btn("btnStart", main, (menu, "btnStart", null));
        menu.imageSoundButton = Btn("btnSound", main, (menu, "btnSoundOnOff", null)).gameObject.AddComponent<Image>();
        Btn("btnQuit", main, (menu, "btnQuit", null));
        Btn("btnSite", main, (menu, "OpenGameURL", "http://localhost/taxi"));
        menu.btnAddMoney = Btn("btnAddMoney", main, (menu, "GreedIsGood", null)).gameObject;
        menu.btnDelPP = Btn("btnDelPP", main, (menu, "PPDeleter", null)).gameObject;
        // Back hides the level list and then shows the main menu, by calling SetActive on each
        // object directly.
        Btn("btnBack", levels, (levels, "SetActive", false), (main, "SetActive", true));
        menu.panelLevels = Node("PanelLevels", levels);
        // Only one level button, numbered 1, is built, and the menu keeps it as levelButton.
        menu.levelButton = LevelTemplate(menu.panelLevels);
    }

    static GameObject LevelTemplate(GameObject panel)
    {
        var go = Node("btnLevel1", panel, true, typeof(Image), typeof(Button));
        var level = go.AddComponent<LevelButton>();
        // LoadLevel is called on the button's own LevelButton, with no argument.
        go.GetComponent<Button>().onClick.AddPersistentListener(level, "LoadLevel");
        level.levelNumber = 1;
        level.textLevelNumber = Label("Text", go, "1");
        level.spriteButtonLocked = new Sprite { name = "Locked" };
        level.spriteButtonOpened = new Sprite { name = "Opened" };
        // Three star slots of each kind: the locked stars start shown and the earned ones hidden.
        level.starsLocked = new GameObject[3];
        level.starsOpened = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            level.starsLocked[i] = Node("StarLocked" + (i + 1), go);
            level.starsOpened[i] = Node("Star" + (i + 1), go, false);
        }
        return go;
    }

    static void Game()
    {
        // Everything built under this inactive holder, the taxis and the Ads object, stays
        // inactive in the hierarchy, so none of it wakes or starts from here.
        var prefabs = Node("Prefabs", null, false);
        var storage = Node("Storage", null).AddComponent<Storage>();
        // Prices are 0, 3000 and 8000. Speed, brake and prestige rise from the cheapest taxi to
        // the dearest, while steering peaks at 4 on the middle cab.
        Set(storage, "taxiPrefabs", new[] {
            Taxi(prefabs, "Taxi", "Yellow cab", 0, 4, 3, 3, 1),
            Taxi(prefabs, "Cab", "City cab", 3000, 5, 4, 4, 2),
            Taxi(prefabs, "Limo", "Limousine", 8000, 6, 5, 3, 3) });
        Node("ShopPreview", null);
        var mainCamera = Node("Main Camera", null, true, typeof(Camera), typeof(AudioListener));
        Set(storage, "mainCamera", mainCamera);
        // The preview camera starts switched off.
        Set(storage, "previewCamera", Node("PreviewCamera", null, false, typeof(Camera)));

        var controller = Node("GameController", null).AddComponent<GameController>();
        var points = Node("PickPoints", null);
        // Streets and places pair by index, so Point1 gets "12, Oak street" at (30, 5, 40).
        string[] streets = { "12, Oak street", "7, Maple avenue", "31, Harbor street", "5, Hill avenue", "48, Park street", "9, River avenue" };
        int[,] places = { { 30, 40 }, { -60, 90 }, { 120, -30 }, { -140, -110 }, { 200, 160 }, { -20, -220 } };
        for (int i = 0; i < streets.Length; i++)
        {
            var point = Node("Point" + (i + 1), points, true, typeof(PickDrop));
            point.GetComponent<PickDrop>().address = streets[i];
            point.transform.position = new Vector3(places[i, 0], 5, places[i, 1]);
            // A 6 by 4 by 6 trigger box, which the engine checks the taxi's position against.
            Box(point, new Vector3(6, 4, 6), true);
        }
        Set(controller, "pickPointsContainer", points.transform);
        var spawn = Node("SpawnPoint", null);
        spawn.transform.position = new Vector3(0, 0.5f, 0);
        Set(controller, "spawnPoint", spawn.transform);
        // The ground is a 600 by 1 by 600 solid box, lowered by half its height to y -0.5; the
        // spawn point sits at y 0.5.
        Box(Node("Ground", null), new Vector3(600, 1, 600), false).transform.position = new Vector3(0, -0.5f, 0);
        var carCamera = Node("CarCamera", null, true, typeof(RCCCarCamera));
        Set(controller, "rccCarCamera", carCamera.GetComponent<RCCCarCamera>());
        Set(controller, "rccControls", Node("MobileControls", null, true, typeof(RCCMobileButtons)).GetComponent<RCCMobileButtons>());
        // No civilian prefabs are given, only an empty array.
        Set(controller, "civilianPrefabs", new GameObject[0]);

        var canvas = Node("Canvas", null);
        var gm = canvas.AddComponent<GameManager>();
        gm.isDebug = false;
        // The Ads object is active itself, but it sits under the inactive prefab holder.
        Set(gm, "staticObjects", new[] { Node("Ads", prefabs, true, typeof(GBNHZshow)) });
        gm.cameraMain = mainCamera.GetComponent<Camera>();
        gm.cameraAudioListener = mainCamera.GetComponent<AudioListener>();
        // Both star fields hold one and the same empty array.
        gm.starsEnabled = gm.starsDisabled = new GameObject[0];
        var screen = gm.orderScreen = Node("OrderScreen", canvas);
        var panel = Node("Panel", screen);
        gm.controlsPanel = Node("Controls", canvas);
        var pause = gm.popupPause = Node("PopupPause", canvas, false);
        var win = gm.popupWin = Node("PopupWin", canvas, false);
        var lose = gm.popupLose = Node("PopupLose", canvas, false);
        var shop = gm.popupShop = Node("PopupShop", canvas, false);
        var map = gm.popupMap = Node("PopupMap", canvas, false);
        var earn = gm.panelEarnMissingMoney = Node("PanelEarnMissingMoney", canvas, false);

        // The pause button calls ButtonPause with true; the resume button calls it with false.
        Btn("PauseButton", panel, (gm, "ButtonPause", true));
        gm.textScores = Label("Scores", panel);
        gm.timeTxt = Label("Time", panel);
        Btn("btnMap", panel, (map, "SetActive", true));
        gm.redDot = Blinking("RedDot", panel);
        gm.orderPanel = Blinking("OrderPanel", panel);
        gm.orderText = Label("OrderText", gm.orderPanel);
        // The click sound plays first, and then the order is confirmed.
        Btn("btnConfirm", gm.orderPanel, (gm, "SoundPlay", "ClickSound"), (controller, "ButtonConfirmOrder", null));
        // The arrow starts hidden, is parented to the car camera and sits 3 units above it.
        gm.arrow = Node("Arrow", carCamera, false, typeof(Arrow));
        gm.arrow.transform.localPosition = new Vector3(0, 3, 0);
        // The earn button adds 1000 to the score, calls DrivingWeel with true and then closes its
        // own panel.
        Btn("btnEarn", earn, (controller, "AddScore", 1000), (controller, "DrivingWeel", true), (earn, "SetActive", false));

        Btn("btnResume", pause, (gm, "ButtonPause", false), (gm, "ResumeButton", null));
        // Opening the shop hides the pause popup and the order screen, shows the shop and then
        // shows the preview.
        Btn("btnShop", pause, (pause, "SetActive", false), (screen, "SetActive", false), (shop, "SetActive", true), (storage, "ShowPreview", null));
        Btn("btnMenu", pause, (gm, "ButtonMainMenu", null));
        gm.earnMoneyTxt = Label("Earn", win);
        gm.winTimeTxt = Label("Time", win);
        Btn("btnRestart", win, (gm, "ButtonRestart", null));
        Btn("btnMenu", win, (gm, "ButtonMainMenu", null));
        Btn("btnRestart", lose, (controller, "Restart", null));
        Btn("btnMenu", lose, (gm, "ButtonMainMenu", null));

        gm.textShopScores = Label("Scores", shop);
        // Storage's ScoreText is the same Text as the game manager's textShopScores, so both write
        // to one label.
        Set(storage, "ScoreText", gm.textShopScores);
        Set(storage, "taxiName", Label("Name", shop));
        var price = Node("CarPrice", shop);
        Label("Text", price);
        // Storage gets the CarPrice object, not its Text child.
        Set(storage, "carPrice", price);
        Set(storage, "buyButton", Btn("btnBuy", shop, (storage, "BuyTaxi", null)).gameObject);
        // Play runs six calls in order: both PlayButton methods, hiding the preview and the shop,
        // showing the order screen, and ButtonPauseNoAds with false.
        Set(storage, "playButton", Btn("btnPlay", shop, (gm, "PlayButton", null), (storage, "PlayButton", null), (storage, "HidePreview", null),
            (shop, "SetActive", false), (screen, "SetActive", true), (gm, "ButtonPauseNoAds", false)).gameObject);
        Btn("btnBack", shop, (storage, "HidePreview", null), (shop, "SetActive", false), (pause, "SetActive", true));
        Btn("btnNext", shop, (gm, "SoundPlay", "ClickSound"), (storage, "ShowNext", null));
        Btn("btnPrevious", shop, (gm, "SoundPlay", "ClickSound"), (storage, "ShowPrevious", null));
        // Field names are built from the stat, so "speed" fills Storage's speedBar field.
        foreach (var stat in new[] { "speed", "brake", "steering", "prestige" })
            Set(storage, stat + "Bar", StatBar(shop, stat, storage));

        var mapView = Node("Map", map, true, typeof(RectTransform));
        // The map view is 300 by 300. The map's world size of 600 and offset of 300 match the
        // 600-wide ground placed around the origin.
        mapView.GetComponent<RectTransform>().rect = new Rect(0, 0, 300, 300);
        var mapScript = mapView.AddComponent<Map>();
        mapScript.worldSizeX = mapScript.worldSizeZ = 600;
        mapScript.offset = new Vector3(300, 0, 300);
        mapScript.playerIcon = Node("PlayerIcon", mapView).transform;
        mapScript.pickIcon = Node("PickIcon", mapView, false).transform;
        mapScript.dropIcon = Node("DropIcon", mapView, false).transform;
        Btn("btnClose", map, (map, "SetActive", false));

        var audio = Node("AudioController", null, true, typeof(AudioSource)).AddComponent<AudioController>();
        Set(audio, "source", audio.GetComponent<AudioSource>());
        // Each clip is named after the field it fills.
        foreach (var clip in new[] { "gotOrder", "confirmOrder", "buyCar", "notEnoughMoney" })
            Set(audio, clip, new AudioClip { name = clip });
        // A 60 by 50 by 800 trigger placed at x 330, which is 30 past the ground's half-width of
        // 300.
        Box(Node("OutOfMap", null, true, typeof(OutOfMap)), new Vector3(60, 50, 800), true).transform.position = new Vector3(330, 0, 0);
        // Named as the string that the SoundPlay listeners pass.
        Node("ClickSound", null, true, typeof(AudioSource));
    }

    static GameObject Taxi(GameObject holder, string name, string nameInShop, int price, float speed, float brake, float steering, float prestige)
    {
        // Each taxi carries Car for its shop data, plus the car controller and a Rigidbody.
        var go = Node(name, holder, true, typeof(Car), typeof(RCCCarControllerV2), typeof(Rigidbody));
        Box(go, new Vector3(2, 1.5f, 4), false);
        // The body is kinematic and the controller starts disabled, so DriveTo refuses to move
        // this car while it stays disabled.
        go.GetComponent<Rigidbody>().isKinematic = true;
        go.GetComponent<RCCCarControllerV2>().enabled = false;
        var car = go.GetComponent<Car>();
        car.nameInShop = nameInShop;
        car.price = price;
        // Upgrade prices are speed 200, brake 150, steering 150 and prestige 300, the same for
        // every taxi.
        car.speed = new Car.Stat { val = speed, upgradePrice = 200 };
        car.brake = new Car.Stat { val = brake, upgradePrice = 150 };
        car.steering = new Car.Stat { val = steering, upgradePrice = 150 };
        car.prestige = new Car.Stat { val = prestige, upgradePrice = 300 };
        return go;
    }

    static Bar StatBar(GameObject shop, string stat, Storage storage)
    {
        var bar = Node(stat + "Bar", shop).AddComponent<Bar>();
        Set(bar, "valueFill", Node("Fill", bar.gameObject, true, typeof(Image)).GetComponent<Image>());
        Set(bar, "upgradeFill", Node("UpgradeFill", bar.gameObject, true, typeof(Image)).GetComponent<Image>());
        Set(bar, "priceText", Label("Price", bar.gameObject));
        // The upgrade button passes the stat's name, such as "brake", to Storage.Upgrade.
        Set(bar, "buyButton", Btn("btnUpgrade", bar.gameObject, (storage, "Upgrade", stat)).gameObject);
        return bar;
    }

    static GameObject Blinking(string name, GameObject parent)
    {
        var go = Node(name, parent, true, typeof(Image));
        // The blinker gets the object's own Image, and Program's show prints a switched-off image
        // as blinked off.
        Set(go.AddComponent<BlinkUI>(), "blinkingUiComponents", new MaskableGraphic[] { go.GetComponent<Image>() });
        return go;
    }

    static GameObject Box(GameObject go, Vector3 size, bool isTrigger)
    {
        // Size and trigger flag are set on the new collider, and the object is returned so a
        // position can be chained on.
        var box = go.AddComponent<Collider>();
        box.size = size;
        box.isTrigger = isTrigger;
        return go;
    }

    static GameObject Node(string name, GameObject parent, bool active = true, params Type[] components)
    {
        // Components are created with the object. It is parented first and made active or inactive
        // last.
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, GameObject parent, string text = "", bool active = true)
    {
        var label = Node(name, parent, active, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Btn(string name, GameObject parent, params (UnityEngine.Object target, string method, object argument)[] calls)
    {
        var button = Node(name, parent, true, typeof(Button)).GetComponent<Button>();
        // Each tuple becomes one persistent listener, added in the order given.
        foreach (var call in calls) button.onClick.AddPersistentListener(call.target, call.method, call.argument);
        return button;
    }

    // Sets a field as the scene's inspector does, private [SerializeField] ones too.
    static void Set(object target, string field, object value)
    {
        // GetField gives null for a name the type lacks, and SetValue then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
