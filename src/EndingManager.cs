/*
 * Decides the game's finale once and sends it down one of two paths. When triggered, it freezes
 * the day clock and compares karma against a threshold. A high enough karma unlocks the balcony
 * for the rescue ending; otherwise a hint for the light ending is shown. The outcome and final
 * text are kept in static fields so scenes loaded later, such as the balcony and the ending text
 * screen, can read them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndingManager : MonoBehaviour
{
    public static EndingManager Instance;

    /// <summary>
    /// Set once the finale begins. Nothing in this class clears it.
    /// </summary>
    public static bool Active;
    public static bool BalconyUnlocked;

    /// <summary>
    /// Karma at or above this value picks rescue. With the default of 15, karma 15 rescues and
    /// karma 14 does not.
    /// </summary>
    public int rescueThreshold = 15;
    public static bool IsRescueEnding;

    [Header("Спасение")]
    public string rescueMessage = "Кажется, кто-то приплыл. Пойду посмотрю.";

    [Header("Свет")]
    public string lightMessage = "Кажется, вода подступает к крыше.";

    [TextArea] public string lightText =
        "Вы погибли на маяке, до последнего выполняя свою работу. Ваш свет дарит надежду тем, кто остался в живых.";

    public string lightEndingScene = "EndingLight";

    public GameObject balconyHint;
    public GameObject lightHint;

    public static string FinalText;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (balconyHint != null) balconyHint.SetActive(false);
        if (lightHint != null) lightHint.SetActive(false);
    }

    public void TriggerFinale()
    {
        // Prevents a second trigger, so the outcome and notice are decided only once.
        if (Active) return;

        Active = true;
        DayNightCycle.TimeFrozen = true;

        // With no game manager, the outcome counts as not rescued.
        IsRescueEnding =
            GameManager.Instance != null &&
            GameManager.Instance.karma >= rescueThreshold;

        if (IsRescueEnding)
        {
            if (GameManager.Instance != null)
                GameManager.Instance.ShowNotice(rescueMessage);

            BalconyUnlocked = true;
            if (balconyHint != null) balconyHint.SetActive(true);
        }
        else
        {
            if (GameManager.Instance != null)
                GameManager.Instance.ShowNotice(lightMessage);

            if (lightHint != null) lightHint.SetActive(true);
        }
    }

    public void PlayLightEnding()
    {
        if (lightHint != null) lightHint.SetActive(false);

        // Turns the beam flag on and stores the ending text before leaving, for the ending screen
        // to show.
        LighthouseBeam.IsActive = true;
        FinalText = lightText;

        if (SceneTransitionManager.Instance != null)
            SceneTransitionManager.Instance.GoToScene(lightEndingScene);
        else
            SceneManager.LoadScene(lightEndingScene);
    }
}
