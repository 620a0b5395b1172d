/*
 * Builds the sample lighthouse room in code. Build creates every root object inactive through
 * Root, adds and sets up its components, then activates the roots in the order they were made.
 * BuildPhone and BuildRadar fill in the phone and the radar with their panels, call and ship data
 * and the course mini-game. The small helpers make named UI pieces. Find and Click let a driver
 * locate an active component by object name and press a button by name, which is why every
 * button's object is named after its label.
 */
using System.Collections.Generic;
using Borodar.FarlandSkies.LowPoly;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Lays out the lighthouse room, SampleScene, as its scene file would: each root built inactive, its
/// fields set, then activated in order.
/// </summary>
public static class SampleScene
{
    public const string Name = "SampleScene";

    /// <summary>
    /// Every root in creation order; Build starts a new list each time and activates from it at the
    /// end.
    /// </summary>
    static List<GameObject> roots;

    public static void Build()
    {
        roots = new List<GameObject>();

        // GameManager wakes first: PlacementManager reads devMode in its Awake.
        var gm = Root("GameManager").AddComponent<GameManager>();
        // The notice text is a child of the GameManager object, so it goes along when that object
        // is kept across loads. GameManager's Awake hides it until a notice is shown.
        gm.noticeText = Text("Notice", gm.transform, "");

        var transition = Root("SceneTransitionManager").AddComponent<SceneTransitionManager>();
        // Placed under the transition manager rather than the Canvas, so it travels with that
        // object across scene loads; the manager's Awake hides it.
        transition.fadePanel = Ui("Fade", transition.transform).gameObject;

        var audio = Root("AudioManager").AddComponent<AudioManager>();
        // AudioClip.Create takes samples and frequency: 44100 × 60 samples at 44100 Hz is a
        // 60-second clip, and the waves clip below is 30 seconds.
        audio.musicClip = AudioClip.Create("music", 44100 * 60, 2, 44100, false);
        audio.wavesClip = AudioClip.Create("waves", 44100 * 30, 2, 44100, false);

        var canvas = Root("Canvas").AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        Transform ui = canvas.transform;

        // One light shared by the day cycle and the scene lighting.
        var sun = Root("Sun").AddComponent<Light>();
        var cycle = Root("DayNightCycle").AddComponent<DayNightCycle>();
        cycle.sun = sun;
        cycle.clockText = Text("Clock", ui, "");
        cycle.nightMessage = Text("NightMessage", ui, "Наступает ночь.").gameObject;
        cycle.lighthouseTask = Text("LighthouseTask", ui, "Зажгите маяк.").gameObject;
        // Sky puts the night color at 0 and 1 and noon at 0.5. The intensity curve runs 0 → 1.2 →
        // 0 and fog density runs 0.05 → 0.01 → 0.05 over the same key times.
        cycle.sunColor = Sky(new Color(0.2f, 0.2f, 0.4f), new Color(1f, 0.95f, 0.8f));
        cycle.sunIntensity = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1.2f), new Keyframe(1f, 0f));
        cycle.ambientColor = Sky(new Color(0.05f, 0.05f, 0.1f), new Color(0.6f, 0.6f, 0.6f));
        cycle.fogColor = Sky(new Color(0.1f, 0.1f, 0.2f), new Color(0.7f, 0.75f, 0.8f));
        cycle.fogDensity = new AnimationCurve(new Keyframe(0f, 0.05f), new Keyframe(0.5f, 0.01f), new Keyframe(1f, 0.05f));

        var lighting = Root("SceneLighting").AddComponent<SceneLighting>();
        lighting.sun = sun;
        // SceneLighting is given the same settings assigned to the cycle, so both read the same
        // sky.
        lighting.sunColor = cycle.sunColor;
        lighting.sunIntensity = cycle.sunIntensity;
        lighting.ambientColor = cycle.ambientColor;
        lighting.fogColor = cycle.fogColor;
        lighting.fogDensity = cycle.fogDensity;

        var sky = Root("Skybox");
        sky.AddComponent<SkyboxDayNightCycle>();
        sky.AddComponent<FarlandSkiesBridge>();

        var radioObject = Root("Radio");
        // Room layout on the ground plane: radio at x 4, phone at x −4, radar at z 4, lever at z
        // −4 and bed at (−4, 0, 4). The player root is left at the origin.
        radioObject.transform.position = new Vector3(4f, 0f, 0f);
        radioObject.AddComponent<AudioSource>();
        var radio = radioObject.AddComponent<RadioManager>();
        radio.dayMessages = new List<string>
        {
            "Штормовое предупреждение. Вода поднимается.",
            "Всем судам: порт закрыт до конца шторма."
        };
        // 44100 samples at 44100 Hz makes a one-second static clip.
        radio.staticClip = AudioClip.Create("static", 44100, 1, 44100, false);
        radio.radioText = Text("RadioText", ui, "");
        // The button object is named after its label, which is the name Program's Click("Слушать")
        // looks for.
        radio.listenButton = Button("Слушать", ui, radio.OnListenButton).gameObject;
        // Using the radio calls radio.Begin; it is not a lever, so isLever is false.
        Wire(radioObject, false, radio.Begin);

        BuildPhone(ui);
        BuildRadar(ui);

        var bar = Root("EnergyBar").AddComponent<EnergyBar>();
        // Five icons, as many as GameManager's default maxEnergy of 5.
        bar.icons = new GameObject[5];
        for (int i = 0; i < bar.icons.Length; i++)
            bar.icons[i] = Ui("Energy" + i, ui).gameObject;

        var ending = Root("EndingManager").AddComponent<EndingManager>();
        ending.balconyHint = Text("BalconyHint", ui, "Выйдите на балкон.").gameObject;
        ending.lightHint = Text("LightHint", ui, "Поднимитесь к свету.").gameObject;

        var placement = Root("PlacementManager").AddComponent<PlacementManager>();
        var chair = Child("Chair", placement.transform);
        // The chair model starts hidden.
        chair.SetActive(false);
        placement.placeables = new List<PlaceableDef> { new PlaceableDef { itemId = "chair", model = chair } };
        placement.wallRenderers = new Renderer[]
        {
            Child("WallNorth", placement.transform).AddComponent<MeshRenderer>(),
            Child("WallSouth", placement.transform).AddComponent<MeshRenderer>()
        };
        placement.wallpaperMaterial = new Material { name = "Wallpaper" };
        var placeButton = Button("Поставить", ui, placement.OnPlaceButton);
        placeButton.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 80f);
        placement.placeButton = placeButton.gameObject;

        var beam = Root("LighthouseBeam").AddComponent<LighthouseBeam>();
        beam.beam = Child("Cone", beam.transform);
        // Hidden for now, but LighthouseBeam's Update sets it active whenever the static IsActive
        // is true, so this holds only while the light is out.
        beam.beam.SetActive(false);
        beam.beam.AddComponent<ConeMesh>();
        var lever = Root("Lever");
        lever.transform.position = new Vector3(0f, 0f, -4f);
        // The lever is marked isLever and calls beam.TurnOn, which sets the static
        // LighthouseBeam.IsActive.
        Wire(lever, true, beam.TurnOn);

        // The bed calls whichever GameManager survives, not this scene's copy.
        var bed = Root("Bed");
        bed.transform.position = new Vector3(-4f, 0f, 4f);
        Wire(bed, false, () => GameManager.Instance.Sleep());

        var water = Root("Water");
        water.transform.position = new Vector3(0f, -3f, 0f);
        // WaterRise stores this y of −3 in its Awake, then each frame sets y to −3 + (day − 1) ×
        // 0.5: day 3 puts the water at −2.
        water.AddComponent<WaterRise>();

        var player = Root("Player");
        player.AddComponent<NavMeshAgent>();
        player.AddComponent<Animator>();
        player.AddComponent<PlayerAnimator>();
        player.AddComponent<PlayerController>();

        var cam = Root("Camera");
        cam.transform.position = new Vector3(0f, 8f, -10f);
        cam.AddComponent<Camera>();
        var follow = cam.AddComponent<CameraFollow>();
        // The camera is given the player to follow and the water's transform as well.
        follow.target = player.transform;
        follow.water = water.transform;

        // Roots stayed inactive until now; activating them in list order wakes GameManager,
        // SceneTransitionManager and AudioManager before the rest.
        foreach (var root in roots)
            root.SetActive(true);
    }

    static void BuildPhone(Transform ui)
    {
        var phoneObject = Root("Phone");
        phoneObject.transform.position = new Vector3(-4f, 0f, 0f);
        var phone = phoneObject.AddComponent<PhoneManager>();
        // Mom's call has two turns: the first shows one message and offers two replies, the second
        // holds two messages and no replies.
        var mom = new PhoneCallDef
        {
            callerName = "Мама",
            turns = new[]
            {
                new PhoneTurnDef
                {
                    callerMessages = new[] { "Сынок, как ты там?" },
                    playerReplies = new[] { "Всё хорошо, мама.", "Вода всё ближе." }
                },
                new PhoneTurnDef { callerMessages = new[] { "Вот и славно. Береги себя.", "Уезжай оттуда, прошу тебя!" } }
            }
        };
        var stranger = new PhoneCallDef
        {
            callerName = "Незнакомец",
            turns = new[] { new PhoneTurnDef { callerMessages = new[] { "Алло? Маяк? Свет ещё горит?" } } }
        };
        // Two day entries: the first sets a call to Mom and a call to a stranger, the second sets
        // neither call, only a no-connection message.
        phone.days = new List<PhoneDayDef>
        {
            new PhoneDayDef { momCall = mom, randomCall = stranger },
            new PhoneDayDef { noConnectionMessage = "Нет связи." }
        };
        phone.phonePanel = Ui("PhonePanel", ui).gameObject;
        Transform panel = phone.phonePanel.transform;
        phone.dialPanel = Ui("DialPanel", panel).gameObject;
        Button("Позвонить маме", phone.dialPanel.transform, phone.OnCallMom);
        Button("Случайный номер", phone.dialPanel.transform, phone.OnCallRandom);
        phone.callPanel = Ui("CallPanel", panel).gameObject;
        Transform call = phone.callPanel.transform;
        phone.callerNameText = Text("CallerName", call, "");
        phone.messageLog = Text("PhoneLog", call, "");
        // Passing null skips AddListener, so these two buttons get no listener here.
        phone.replyButtons = new[] { Button("PhoneReply0", call, null), Button("PhoneReply1", call, null) };
        // Hang-up sits on the panel itself: a day past the list hides the call panel yet shows it.
        phone.hangUpButton = Button("Положить трубку", panel, phone.OnHangUp);
        Wire(phoneObject, false, phone.Begin);
    }

    static void BuildRadar(Transform ui)
    {
        var radarObject = Root("Radar");
        radarObject.transform.position = new Vector3(0f, 0f, 4f);
        var radar = radarObject.AddComponent<RadarManager>();
        radar.ships = new List<ShipDef>
        {
            new ShipDef
            {
                shipName = "Чайка",
                shipMessage = "Говорит «Чайка». Потеряли ориентир, нужен курс!",
                playerReplies = new[] { "Держитесь, прокладываю курс.", "Не могу помочь." },
                replyResponses = new[] { "Спасибо, маяк!", "Поняли. Ищем сами." },
                nextDayMessage = "«Чайка» дошла до порта. Спасибо, маяк!"
            }
        };
        radar.radarPanel = Ui("RadarPanel", ui).gameObject;
        Transform panel = radar.radarPanel.transform;
        Button("Закрыть радар", panel, radar.OnClosePanelButton);
        radar.radarScreen = Ui("RadarScreen", panel).gameObject;
        Transform screen = radar.radarScreen.transform;
        radar.sweepPivot = Ui("Sweep", screen);
        radar.radarCircle = Ui("RadarCircle", screen);
        radar.shipBlip = Ui("ShipBlip", screen).gameObject;
        radar.searchButton = Button("Поиск", screen, radar.OnSearchButton);
        radar.captureButton = Button("Захват", screen, radar.OnCaptureButton);
        radar.commPanel = Ui("CommPanel", panel).gameObject;
        Transform comm = radar.commPanel.transform;
        radar.shipNameText = Text("ShipName", comm, "");
        radar.messageLog = Text("RadarLog", comm, "");
        radar.replyButtons = new[] { Button("RadarReply0", comm, null), Button("RadarReply1", comm, null) };
        radar.plotCourseButton = Button("Проложить курс", comm, radar.OnPlotCourseButton);
        radar.newMessagePanel = Ui("NewMessagePanel", panel).gameObject;
        radar.newMessageText = Text("NewMessage", radar.newMessagePanel.transform, "");

        // The course panel starts hidden, so each opening begins a fresh round.
        radar.coursePanel = Ui("CoursePanel", panel).gameObject;
        radar.coursePanel.SetActive(false);
        Transform course = radar.coursePanel.transform;
        var game = radar.coursePanel.AddComponent<CourseMiniGame>();
        game.playArea = Ui("PlayArea", course);
        // Placed at (960, 540), the center of the 1920 × 1080 screen the stub reports, with a 600
        // × 400 area.
        game.playArea.position = new Vector3(960f, 540f, 0f);
        game.playArea.sizeDelta = new Vector2(600f, 400f);
        game.ship = Ui("Ship", game.playArea);
        // The ship sits 170 below the play area's position and the port 170 above, 340 apart and
        // inside the area's half-height of 200.
        game.ship.anchoredPosition = new Vector2(0f, -170f);
        game.port = Ui("Port", game.playArea);
        game.port.anchoredPosition = new Vector2(0f, 170f);
        // Prefabs sit under a hidden holder: active themselves, so their copies are, yet never run.
        var prefabs = Child("Prefabs", course);
        prefabs.SetActive(false);
        game.obstaclePrefab = Ui("Obstacle", prefabs.transform).gameObject;
        game.trailDotPrefab = Ui("TrailDot", prefabs.transform).gameObject;
        game.resultPanel = Ui("ResultPanel", course).gameObject;
        game.resultText = Text("ResultText", game.resultPanel.transform, "");
        // Retry sits on the result panel; exit sits on the course panel itself.
        Button("Ещё раз", game.resultPanel.transform, game.OnRetry);
        Button("Выход", course, game.OnExit);
        Wire(radarObject, false, radar.Begin);
    }

    /// <summary>
    /// The component T on the active object of that name.
    /// </summary>
    public static T Find<T>(string objectName) where T : Component
    {
        // FindObjectsByType skips inactive objects by default, so hidden panels and their buttons
        // are not found. The first match wins and the order is unsorted, so duplicate names give
        // no fixed pick.
        foreach (var c in Object.FindObjectsByType<T>(FindObjectsSortMode.None))
        {
            if (c.gameObject.name == objectName) return c;
        }
        throw new System.InvalidOperationException("Nothing active is named " + objectName);
    }

    /// <summary>
    /// Clicks a button the screen shows, as the player's tap would.
    /// </summary>
    public static void Click(string buttonName)
    {
        // Invokes the listeners directly, without checking whether the button is interactable.
        Find<Button>(buttonName).onClick.Invoke();
    }

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        // Deactivated at once so that components added later wait for activation before waking.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    public static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the child's local position at zero under its parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    static RectTransform Ui(string name, Transform parent)
    {
        // Adding the Image gives the object a RectTransform, which is what callers size and place.
        return Child(name, parent).AddComponent<Image>().GetComponent<RectTransform>();
    }

    public static TMP_Text Text(string name, Transform parent, string text)
    {
        var label = Child(name, parent).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button with its label; onClick goes to the handler, as the scene wires it.
    /// </summary>
    public static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var button = Ui(name, parent).gameObject.AddComponent<Button>();
        // Every button gets a child named Label; Find<Button> looks only at objects with a Button,
        // so these repeated names don't clash.
        Text("Label", button.transform, name);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static void Wire(GameObject target, bool isLever, UnityAction onInteract)
    {
        var interactable = target.AddComponent<Interactable>();
        interactable.isLever = isLever;
        // Adds a listener rather than replacing any, so the scene's handler is one listener among
        // whatever else is added.
        interactable.onInteract.AddListener(onInteract);
    }

    static Gradient Sky(Color night, Color noon)
    {
        // Three color keys, with night at 0 and 1 and noon at 0.5, so the gradient has the same
        // color at both ends.
        return new Gradient
        {
            colorKeys = new[]
            {
                new GradientColorKey(night, 0f), new GradientColorKey(noon, 0.5f), new GradientColorKey(night, 1f)
            }
        };
    }
}
