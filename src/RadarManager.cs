/*
 * Runs a once-a-day radar scan that finds that day's ship, a conversation with it through reply
 * buttons, and a course step that records the rescue and grants karma. Begin opens the panel,
 * clears a finished scan from an earlier day, and may show a message from the ship helped
 * yesterday. OnSearchButton starts ScanRoutine, which shows noise dots, blinks the blip and then
 * offers capture. OnCaptureButton opens the comm panel, where replies are typed out, and
 * CompleteCourse saves the rescue. scanning, shipFound and scanDay persist across openings of the
 * panel, and PlayerPrefs keys tie one day's rescue to the next day's message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class ShipDef
{
    public string shipName;
    [TextArea] public string shipMessage;
    public string[] playerReplies;
    /// <summary>
    /// Indexed like playerReplies; a missing or empty response means the reply gets no answer.
    /// </summary>
    [TextArea] public string[] replyResponses;
    /// <summary>
    /// Shown on the following day only if this ship was helped.
    /// </summary>
    [TextArea] public string nextDayMessage;
}

public class RadarManager : MonoBehaviour
{
    public static RadarManager Instance;
    public static bool IsRadarOpen;

    public List<ShipDef> ships;
    /// <summary>
    /// Added once per day, the first time that day's course is completed.
    /// </summary>
    public int rescueKarma = 3;
    public int scanEnergyCost = 2;
    public float prevMessageDuration = 4f;

    [Header("Panels")]
    public GameObject radarPanel;
    public GameObject radarScreen;
    public GameObject commPanel;
    public GameObject newMessagePanel;
    public GameObject coursePanel;

    [Header("Radar Screen")]
    public RectTransform sweepPivot;
    public RectTransform radarCircle;
    public GameObject shipBlip;
    public Button searchButton;
    public Button captureButton;

    [Header("Noise")]
    public Color noiseDotColor = Color.cyan;
    public float noiseBlinkSpeed = 0.2f;
    public float noiseDotSize = 8f;
    public int noiseMaxDots = 8;
    public float noiseLifetime = 0.4f;
    public float radarVisualRadius = 200f;

    [Header("Comm Panel")]
    public TMP_Text shipNameText;
    public TMP_Text messageLog;
    public Button[] replyButtons;
    public Button plotCourseButton;

    [Header("New Message")]
    public TMP_Text newMessageText;

    [Header("Typewriter")]
    public float typewriterSpeed = 0.03f;

    bool scanning;
    bool shipFound;
    /// <summary>
    /// Day on which shipFound was set; Begin compares it with the current day.
    /// </summary>
    int scanDay;
    bool noiseDotActive;
    ShipDef currentShip;
    Coroutine typewriterCoroutine;
    Coroutine prevMsgCoroutine;
    List<GameObject> noiseDots = new List<GameObject>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        radarPanel.SetActive(false);
        radarScreen.SetActive(true);
        commPanel.SetActive(false);
        newMessagePanel.SetActive(false);
        shipBlip.SetActive(false);
        captureButton.gameObject.SetActive(false);
        currentShip = ShipForDay(GameManager.Instance != null ? GameManager.Instance.day : 1);
    }

    void Update()
    {
        if (!scanning) return;
        // At 120 degrees per second, the sweep turns once every 3 seconds, the length of the noise
        // phase.
        sweepPivot.Rotate(0f, 0f, -120f * Time.deltaTime);
    }

    ShipDef ShipForDay(int day)
    {
        // Days are 1-based: day 1 maps to ships[0], and a day outside the list has no ship.
        int idx = day - 1;
        if (idx < 0 || idx >= ships.Count) return null;
        return ships[idx];
    }

    public void Begin()
    {
        currentShip = ShipForDay(GameManager.Instance.day);
        // A scan from an earlier day is cleared, so the new day's ship can be found.
        if (shipFound && scanDay != GameManager.Instance.day)
        {
            shipFound = false;
            searchButton.interactable = true;
            shipBlip.SetActive(false);
            captureButton.gameObject.SetActive(false);
        }
        IsRadarOpen = true;
        radarPanel.SetActive(true);
        TryShowPreviousDayMessage();
    }

    void TryShowPreviousDayMessage()
    {
        // Once the day's ship is found the previous-day message is not shown again, since
        // the panel is busy with the new ship.
        if (shipFound) return;
        int today = GameManager.Instance != null ? GameManager.Instance.day : 1;
        // The shown flag is kept per day, so the message appears at most once on each day.
        if (PlayerPrefs.GetInt("nextMsgShown_" + today, 0) == 1) return;

        int prevDay = today - 1;
        if (prevDay < 1) return;
        // shipHelped_ is written by CompleteCourse for the day the course was completed.
        if (PlayerPrefs.GetInt("shipHelped_" + prevDay, 0) != 1) return;

        var prevShip = ShipForDay(prevDay);
        if (prevShip == null || string.IsNullOrEmpty(prevShip.nextDayMessage)) return;

        // The flag is saved before the message plays, so closing the panel mid-display still
        // counts it as shown.
        PlayerPrefs.SetInt("nextMsgShown_" + today, 1);
        PlayerPrefs.Save();

        prevMsgCoroutine = StartCoroutine(PreviousDayMessageRoutine(prevShip.nextDayMessage));
    }

    IEnumerator PreviousDayMessageRoutine(string msg)
    {
        newMessageText.text = msg;
        newMessagePanel.SetActive(true);
        yield return new WaitForSeconds(prevMessageDuration);
        newMessagePanel.SetActive(false);
        // Clearing the handle tells OnSearchButton there is nothing left to stop.
        prevMsgCoroutine = null;
    }

    public void OnClosePanelButton()
    {
        radarPanel.SetActive(false);
        IsRadarOpen = false;
    }

    public void OnSearchButton()
    {
        // A scan can run only once a day; Begin resets shipFound on a new day.
        if (scanning || shipFound) return;
        // Energy is taken only after the once-a-day check passes; without a GameManager, scanning
        // is free.
        if (GameManager.Instance != null && !GameManager.Instance.SpendEnergy(scanEnergyCost)) return;

        // A previous-day message still on screen is dropped so the panel is free for the scan
        // result.
        if (prevMsgCoroutine != null)
        {
            StopCoroutine(prevMsgCoroutine);
            prevMsgCoroutine = null;
        }
        newMessagePanel.SetActive(false);

        searchButton.interactable = false;
        scanning = true;
        StartCoroutine(ScanRoutine());
    }

    IEnumerator ScanRoutine()
    {
        noiseDotActive = true;
        StartCoroutine(NoiseDotsRoutine());

        // Noise runs for 3 s, then the dots are destroyed and the blink takes 8 × 0.15 = 1.2 s, so
        // a scan lasts about 4.2 s.
        yield return new WaitForSeconds(3f);

        noiseDotActive = false;
        foreach (var dot in noiseDots)
            Destroy(dot);
        noiseDots.Clear();

        yield return StartCoroutine(BlinkRoutine());

        scanning = false;
        shipFound = true;
        scanDay = GameManager.Instance != null ? GameManager.Instance.day : 1;
        // The blip stays lit even on a day with no ship, but the capture button and message need
        // one.
        shipBlip.SetActive(true);

        if (currentShip != null)
        {
            captureButton.gameObject.SetActive(true);
            newMessageText.text = currentShip.shipMessage;
            newMessagePanel.SetActive(true);
        }
    }

    IEnumerator NoiseDotsRoutine()
    {
        while (noiseDotActive)
        {
            // With the defaults, a dot is tried every 0.1 to 0.3 s and lives 0.2 to 0.6 s, so the
            // count rarely reaches noiseMaxDots.
            if (noiseDots.Count < noiseMaxDots)
            {
                var dotGO = new GameObject("NoiseDot");
                dotGO.transform.SetParent(radarCircle, false);
                dotGO.AddComponent<Image>().color = noiseDotColor;
                var rt = dotGO.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(noiseDotSize, noiseDotSize);

                float angle = Random.Range(0f, Mathf.PI * 2f);
                float dist = Random.Range(20f, radarVisualRadius);
                // Polar placement puts each dot at a random angle, between 20 units and
                // radarVisualRadius from the centre.
                rt.anchoredPosition = new Vector2(Mathf.Cos(angle) * dist, Mathf.Sin(angle) * dist);

                noiseDots.Add(dotGO);
                StartCoroutine(DestroyNoiseDot(dotGO,
                    Random.Range(noiseLifetime * 0.5f, noiseLifetime * 1.5f)));
            }
            yield return new WaitForSeconds(
                Random.Range(noiseBlinkSpeed * 0.5f, noiseBlinkSpeed * 1.5f));
        }
    }

    IEnumerator DestroyNoiseDot(GameObject dot, float delay)
    {
        yield return new WaitForSeconds(delay);
        // ScanRoutine may already have destroyed the dot, and a destroyed Unity object compares
        // equal to null.
        if (dot != null)
        {
            noiseDots.Remove(dot);
            Destroy(dot);
        }
    }

    IEnumerator BlinkRoutine()
    {
        // Eight toggles bring the blip back to its starting state; it is then forced off so
        // ScanRoutine can show it steadily.
        for (int i = 0; i < 8; i++)
        {
            shipBlip.SetActive(!shipBlip.activeSelf);
            yield return new WaitForSeconds(0.15f);
        }
        shipBlip.SetActive(false);
    }

    public void OnCaptureButton()
    {
        if (currentShip == null) return;

        IsRadarOpen = true;
        newMessagePanel.SetActive(false);
        radarScreen.SetActive(false);
        commPanel.SetActive(true);
        shipNameText.text = currentShip.shipName;
        messageLog.text = "";
        SetupReplyButtons();
        plotCourseButton.gameObject.SetActive(false);

        TypeWrite("", currentShip.shipMessage);
    }

    void SetupReplyButtons()
    {
        for (int i = 0; i < replyButtons.Length; i++)
        {
            if (currentShip.playerReplies != null && i < currentShip.playerReplies.Length)
            {
                replyButtons[i].gameObject.SetActive(true);
                replyButtons[i].GetComponentInChildren<TMP_Text>().text = currentShip.playerReplies[i];
                int idx = i;
                replyButtons[i].onClick.RemoveAllListeners();
                replyButtons[i].onClick.AddListener(() => OnPlayerReply(idx));
            }
            else
            {
                replyButtons[i].gameObject.SetActive(false);
            }
        }
    }

    void OnPlayerReply(int index)
    {
        // The ship's message may still be typing: it is stopped and the log is built from its full
        // text, so none of it is lost and the typewriter cannot overwrite the reply.
        if (typewriterCoroutine != null) StopCoroutine(typewriterCoroutine);
        // The ship message and the player's reply become a fixed prefix that the ship's response
        // is typed after.
        string full = currentShip.shipMessage + "\n\nВы: " + currentShip.playerReplies[index];
        messageLog.text = full;

        foreach (var btn in replyButtons)
            btn.gameObject.SetActive(false);

        if (currentShip.replyResponses != null && index < currentShip.replyResponses.Length &&
            !string.IsNullOrEmpty(currentShip.replyResponses[index]))
        {
            string suffix = "\n\n" + currentShip.shipName + ": " + currentShip.replyResponses[index];
            // Only the first reply leads to plotting a course; its button appears after the
            // response finishes typing, or at once when there is no response.
            bool showCourse = index == 0;
            TypeWrite(full, suffix, () =>
            {
                if (showCourse)
                    plotCourseButton.gameObject.SetActive(true);
            });
        }
        else
        {
            if (index == 0)
                plotCourseButton.gameObject.SetActive(true);
        }
    }

    void TypeWrite(string prefix, string text, System.Action onDone = null)
    {
        if (typewriterCoroutine != null) StopCoroutine(typewriterCoroutine);
        typewriterCoroutine = StartCoroutine(TypewriterRoutine(prefix, text, onDone));
    }

    IEnumerator TypewriterRoutine(string prefix, string text, System.Action onDone)
    {
        // The prefix is rewritten at each step so earlier text stays intact, and i runs to
        // text.Length so the last step shows all of it.
        for (int i = 0; i <= text.Length; i++)
        {
            messageLog.text = prefix + text.Substring(0, i);
            yield return new WaitForSeconds(typewriterSpeed);
        }
        onDone?.Invoke();
    }

    public void OnPlotCourseButton()
    {
        commPanel.SetActive(false);
        coursePanel.SetActive(true);
    }

    public void CompleteCourse()
    {
        int day = GameManager.Instance.day;
        // Completing the course again on the same day saves the flag but adds no karma.
        bool firstTime = PlayerPrefs.GetInt("shipHelped_" + day, 0) != 1;
        PlayerPrefs.SetInt("shipHelped_" + day, 1);
        PlayerPrefs.Save();
        if (firstTime) GameManager.Instance.AddKarma(rescueKarma);
        coursePanel.SetActive(false);
        commPanel.SetActive(true);
        messageLog.text += "\n\n[Курс проложен. Корабль движется в безопасное место.]";
        plotCourseButton.gameObject.SetActive(false);
    }

    public void OnCloseButton()
    {
        commPanel.SetActive(false);
        radarScreen.SetActive(true);
        // The radar screen is restored for the next opening, but shipFound stays set, so the day's
        // scan is not repeated.
        IsRadarOpen = false;
    }
}
