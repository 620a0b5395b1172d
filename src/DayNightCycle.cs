/*
 * Keeps the time of day as a static fraction of a day from 0 to 1, so it carries over between
 * scenes. Each frame it maps that time onto the sun's angle, colour and intensity, the ambient
 * light, the fog and an HH:MM clock. It also fires once-a-day events: an evening message just
 * after 20:00, a lighthouse task at 18:00 if the beam is off, and a forced sleep between 03:00 and
 * 04:00. The forced sleep either moves to the flood scene or fades and calls the game manager's
 * Sleep. The per-day flags are cleared after a sleep so the events can fire again.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class DayNightCycle : MonoBehaviour
{
    public static DayNightCycle Instance;

    [Header("Ссылки")]
    public Light sun;
    public TMP_Text clockText;
    public GameObject nightMessage;
    public GameObject lighthouseTask;

    [Header("Время")]
    public float dayDuration = 180f;
    public float startHour = 7f;

    [Header("Солнце")]
    public Gradient sunColor;
    public AnimationCurve sunIntensity;

    [Header("Окружение")]
    public Gradient ambientColor;
    public Gradient fogColor;
    public AnimationCurve fogDensity;

    [Header("Потоп")]
    public string floodReturnScene = "LighthouseInterior";
    public string floodSpawnId = "bed";

    /// <summary>
    /// 0 is midnight and 0.5 is noon. The default 7/24 ≈ 0.292 is 07:00.
    /// </summary>
    public static float CurrentTime { get; private set; } = 7f / 24f;
    /// <summary>
    /// Static copy of dayDuration, set in Awake, so Tick can advance time without an instance.
    /// </summary>
    public static float DayDuration = 180f;

    public static bool TimeFrozen = false;

    /// <summary>
    /// Lets only the first Awake apply startHour. Later scenes keep the running time until
    /// ResetTimeForNewDay clears this flag.
    /// </summary>
    static bool timeInitialized = false;

    /// <summary>
    /// Night runs from 21:00 to 06:00 and evening from 20:00 to 06:00. The "&lt; 0.25" part covers
    /// the hours after midnight.
    /// </summary>
    public static bool IsNight => CurrentTime > 21f / 24f || CurrentTime < 0.25f;
    public static bool IsEvening => CurrentTime > 20f / 24f || CurrentTime < 0.25f;

    bool eveningWarned;
    bool taskShown;
    bool forceSleepDone;

    void Awake()
    {
        Instance = this;
        DayDuration = dayDuration;
        PlayerPrefs.SetFloat("dayDuration", dayDuration);

        if (!timeInitialized)
        {
            CurrentTime = startHour / 24f;
            timeInitialized = true;
        }

        eveningWarned = false;
        taskShown = false;
        // A scene loaded between 03:00 and 06:00 treats the forced sleep as already done, so it
        // does not fire on arrival.
        forceSleepDone = CurrentTime >= (3f / 24f) && CurrentTime < 0.25f;
    }

    public static void Tick(float deltaTime)
    {
        if (TimeFrozen) return;

        // With DayDuration 180, one real second adds 1/180 of a day, which is 8 game minutes.
        CurrentTime += deltaTime / DayDuration;
        // Subtracting instead of zeroing keeps the overshoot, so 1.003 becomes 0.003.
        if (CurrentTime >= 1f) CurrentTime -= 1f;
    }

    public static void ResetTimeForNewDay()
    {
        timeInitialized = false;
        TimeFrozen = false;
        CurrentTime = 7f / 24f;
    }

    void Start()
    {
        if (nightMessage != null) nightMessage.SetActive(false);
        if (lighthouseTask != null) lighthouseTask.SetActive(false);

        RenderSettings.fog = true;
    }

    void Update()
    {
        if (!TimeFrozen)
        {
            CurrentTime += Time.deltaTime / dayDuration;
            if (CurrentTime >= 1f) CurrentTime -= 1f;
        }

        ApplySun();
        ApplyAmbient();
        ApplyFog();
        UpdateClock();
        CheckEveningWarning();
        CheckLighthouseTask();
        CheckForcedSleep();
    }

    void CheckLighthouseTask()
    {
        if (lighthouseTask == null) return;

        // taskShown makes this fire once per day at 18:00 (3/4 of a day). The task appears only if
        // the beam is still off at that moment.
        if (!taskShown && CurrentTime >= 3f / 4f)
        {
            taskShown = true;
            if (!LighthouseBeam.IsActive)
                lighthouseTask.SetActive(true);
        }

        // Hides the task as soon as the beam turns on, whenever that happens.
        if (lighthouseTask.activeSelf && LighthouseBeam.IsActive)
            lighthouseTask.SetActive(false);
    }

    void CheckEveningWarning()
    {
        float eveningTime = 20f / 24f;

        // The 0.01-day window, about 14 game minutes, stops the warning from firing when a scene
        // loads later in the evening.
        if (!eveningWarned && CurrentTime >= eveningTime && CurrentTime < eveningTime + 0.01f)
        {
            eveningWarned = true;
            ShowNightMessage();
        }
    }

    void ApplySun()
    {
        if (sun == null) return;

        // The pitch is CurrentTime * 360 - 90. It is 0 at 06:00 (level with the horizon), 90 at
        // noon (pointing straight down) and -90 at midnight.
        sun.transform.rotation = Quaternion.Euler(
            CurrentTime * 360f - 90f,
            170f,
            0
        );

        sun.color = sunColor.Evaluate(CurrentTime);
        sun.intensity = sunIntensity.Evaluate(CurrentTime);
    }

    void ApplyAmbient()
    {
        RenderSettings.ambientLight = ambientColor.Evaluate(CurrentTime);
    }

    void ApplyFog()
    {
        RenderSettings.fogColor = fogColor.Evaluate(CurrentTime);
        RenderSettings.fogDensity = fogDensity.Evaluate(CurrentTime);
    }

    void UpdateClock()
    {
        if (clockText == null) return;

        float hour = CurrentTime * 24f;
        int h = (int)hour;
        // Example: 0.5104 of a day is 12.25 hours, which shows as "12:15".
        int m = (int)((hour - h) * 60f);

        clockText.text = $"{h:00}:{m:00}";
    }

    public void ShowNightMessage()
    {
        if (nightMessage != null)
            StartCoroutine(ShowRoutine());
    }

    IEnumerator ShowRoutine()
    {
        nightMessage.SetActive(true);
        yield return new WaitForSeconds(3f);
        nightMessage.SetActive(false);
    }

    void CheckForcedSleep()
    {
        if (forceSleepDone) return;

        // The one-hour window together with forceSleepDone makes this run once per night.
        if (CurrentTime >= (3f / 24f) && CurrentTime < (4f / 24f))
        {
            forceSleepDone = true;
            ForcedSleep();
        }
    }

    void ForcedSleep()
    {
        // Counts as flooded if flooding has already happened or the next day reaches the flood
        // day. For example, day 4 with FloodDay 5 gives 5 >= 5.
        bool flooded = WaterRise.IsFlooded
            || (GameManager.Instance != null && GameManager.Instance.day + 1 >= WaterRise.FloodDay);

        if (flooded && !string.IsNullOrEmpty(floodReturnScene) && SceneTransitionManager.Instance != null)
        {
            // Set before the transition starts, for the next scene to read.
            SceneTransitionManager.TargetSpawnId = floodSpawnId;
            SceneTransitionManager.Instance.SleepAndGoToScene(floodReturnScene,
                () => GameManager.Instance.Sleep());
            return;
        }

        if (SceneTransitionManager.Instance != null)
        {
            // The flags are cleared inside the callback, so they reset only when the fade calls
            // back.
            SceneTransitionManager.Instance.SleepFade(() =>
            {
                GameManager.Instance.Sleep();
                eveningWarned = false;
                taskShown = false;
                forceSleepDone = false;
            });
        }
        else
        {
            GameManager.Instance?.Sleep();
            eveningWarned = false;
            taskShown = false;
            forceSleepDone = false;
        }
    }
}
