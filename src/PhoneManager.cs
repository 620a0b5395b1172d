/*
 * Runs a scripted phone conversation for the current game day, using data set in the inspector.
 * Begin opens the phone and shows either a no-connection message or the dial panel. A dial button
 * then picks that day's call, and StartCall charges energy and resets state. After that,
 * PlayCurrentTurn, the typewriter, OnTurnDone, the reply buttons and AdvanceOrEnd loop once per
 * turn. currentCall, currentTurnIndex and lastReplyIndex carry the conversation between these
 * steps. The hang-up button is shown on the no-connection screen, when no call can start, and when
 * a call ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class PhoneDayDef
{
    /// <summary>
    /// When set, the day has no connection and this text replaces both calls.
    /// </summary>
    [TextArea] public string noConnectionMessage;
    /// <summary>
    /// Chosen by OnCallMom; a null value or a call with no turns ends the call at once, after
    /// energy has been spent.
    /// </summary>
    public PhoneCallDef momCall;
    public PhoneCallDef randomCall;
}

[System.Serializable]
public class PhoneCallDef
{
    public string callerName;
    public PhoneTurnDef[] turns;
}

[System.Serializable]
public class PhoneTurnDef
{
    /// <summary>
    /// One line per reply the player gave on the previous turn; the first is the fallback.
    /// </summary>
    [TextArea] public string[] callerMessages;
    /// <summary>
    /// Each non-empty entry becomes the reply button at the same index and an empty entry hides its
    /// button; a null or empty array makes the turn advance with reply 0 as soon as the caller's
    /// line is typed.
    /// </summary>
    public string[] playerReplies;
}

public class PhoneManager : MonoBehaviour
{
    public static PhoneManager Instance;
    public static bool IsPhoneOpen;

    public List<PhoneDayDef> days;

    [Header("Panels")]
    public GameObject phonePanel;
    public GameObject dialPanel;
    public GameObject callPanel;

    [Header("Call UI")]
    public TMP_Text callerNameText;
    public TMP_Text messageLog;
    public Button[] replyButtons;
    public Button hangUpButton;

    [Header("Settings")]
    public float typewriterSpeed = 0.03f;
    public int callEnergyCost = 1;

    PhoneCallDef currentCall;
    /// <summary>
    /// Index into currentCall.turns of the turn being played; AdvanceOrEnd moves it forward.
    /// </summary>
    int currentTurnIndex;
    /// <summary>
    /// Reply button index chosen on the previous turn, used to select the caller's next line; it is
    /// 0 on the first turn and after a turn with no replies.
    /// </summary>
    int lastReplyIndex;
    Coroutine typewriterCoroutine;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        phonePanel.SetActive(false);
    }

    public void Begin()
    {
        // GameManager.day is 1-based, so day 1 maps to days[0]; without a GameManager the first
        // entry is used, and a day past the end of the list gives null.
        int idx = (GameManager.Instance != null ? GameManager.Instance.day : 1) - 1;
        var day = idx >= 0 && idx < days.Count ? days[idx] : null;

        IsPhoneOpen = true;
        phonePanel.SetActive(true);

        // A no-connection day skips dialing: the message goes straight into the call panel with no
        // caller name and no replies, so hang-up is the only way out.
        if (day != null && !string.IsNullOrEmpty(day.noConnectionMessage))
        {
            dialPanel.SetActive(false);
            callPanel.SetActive(true);
            callerNameText.text = "";
            messageLog.text = day.noConnectionMessage;
            HideAllReplies();
            hangUpButton.gameObject.SetActive(true);
            return;
        }

        dialPanel.SetActive(true);
        callPanel.SetActive(false);

        // With no entry for this day, neither panel is shown and only hang-up remains.
        if (day == null)
        {
            dialPanel.SetActive(false);
            hangUpButton.gameObject.SetActive(true);
        }
    }

    public void OnCallMom()
    {
        int idx = (GameManager.Instance != null ? GameManager.Instance.day : 1) - 1;
        currentCall = idx >= 0 && idx < days.Count ? days[idx].momCall : null;
        StartCall();
    }

    public void OnCallRandom()
    {
        int idx = (GameManager.Instance != null ? GameManager.Instance.day : 1) - 1;
        currentCall = idx >= 0 && idx < days.Count ? days[idx].randomCall : null;
        StartCall();
    }

    void StartCall()
    {
        // Energy is taken before the call is checked, so a missing call still costs energy; if
        // spending fails, the dial panel stays open and nothing changes. Without a GameManager,
        // calls are free.
        if (GameManager.Instance != null && !GameManager.Instance.SpendEnergy(callEnergyCost))
            return;

        dialPanel.SetActive(false);
        callPanel.SetActive(true);
        callerNameText.text = currentCall != null ? currentCall.callerName : "???";
        messageLog.text = "";
        // Both counters restart so that a call begun after another starts from its first turn and
        // its first caller line.
        currentTurnIndex = 0;
        lastReplyIndex = 0;
        hangUpButton.gameObject.SetActive(false);
        HideAllReplies();

        if (currentCall == null || currentCall.turns == null || currentCall.turns.Length == 0)
        {
            hangUpButton.gameObject.SetActive(true);
            return;
        }

        PlayCurrentTurn();
    }

    void PlayCurrentTurn()
    {
        var turn = currentCall.turns[currentTurnIndex];
        // Picks the caller line for the player's last reply, falling back to the first line and
        // then to an empty string; if reply 2 was chosen but only two lines exist,
        // callerMessages[0] is typed.
        string msg = turn.callerMessages != null && lastReplyIndex < turn.callerMessages.Length
            ? turn.callerMessages[lastReplyIndex]
            : (turn.callerMessages != null && turn.callerMessages.Length > 0
                ? turn.callerMessages[0] : "");

        TypeWrite(msg, OnTurnDone);
    }

    void OnTurnDone()
    {
        var turn = currentCall.turns[currentTurnIndex];
        // A turn without replies advances by itself, as if reply 0 were chosen.
        if (turn.playerReplies != null && turn.playerReplies.Length > 0)
            SetupReplies(turn.playerReplies);
        else
            AdvanceOrEnd(0);
    }

    void SetupReplies(string[] replies)
    {
        for (int i = 0; i < replyButtons.Length; i++)
        {
            // Empty reply strings hide their button while the others keep their own index, so
            // reply 2 still selects callerMessages[2] on the next turn.
            if (i < replies.Length && !string.IsNullOrEmpty(replies[i]))
            {
                replyButtons[i].gameObject.SetActive(true);
                replyButtons[i].GetComponentInChildren<TMP_Text>().text = replies[i];
                // A copy of i is captured because the lambda would otherwise see the loop
                // variable's final value.
                int idx = i;
                // Listeners from an earlier turn are removed so that one click triggers only the
                // current reply.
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
        HideAllReplies();
        AdvanceOrEnd(index);
    }

    void AdvanceOrEnd(int replyIndex)
    {
        lastReplyIndex = replyIndex;
        currentTurnIndex++;

        // When the last turn is passed, the call ends by showing hang-up; the phone stays open
        // until the player presses it.
        if (currentTurnIndex < currentCall.turns.Length)
        {
            PlayCurrentTurn();
        }
        else
        {
            hangUpButton.gameObject.SetActive(true);
        }
    }

    void HideAllReplies()
    {
        foreach (var btn in replyButtons)
            btn.gameObject.SetActive(false);
    }

    void TypeWrite(string text, System.Action onDone = null)
    {
        // Stopping the old routine keeps two typewriters from writing messageLog at once and keeps
        // its callback from advancing the call.
        if (typewriterCoroutine != null) StopCoroutine(typewriterCoroutine);
        typewriterCoroutine = StartCoroutine(TypewriterRoutine(text, onDone));
    }

    IEnumerator TypewriterRoutine(string text, System.Action onDone)
    {
        messageLog.text = "";
        // The loop runs to i == text.Length so the full text is shown before onDone; for "Hi" at
        // 0.03 it shows "", "H" and "Hi" over about 0.09 s.
        for (int i = 0; i <= text.Length; i++)
        {
            messageLog.text = text.Substring(0, i);
            yield return new WaitForSeconds(typewriterSpeed);
        }
        onDone?.Invoke();
    }

    public void OnHangUp()
    {
        // Stopping the typewriter keeps OnTurnDone from firing after the phone is closed.
        if (typewriterCoroutine != null)
        {
            StopCoroutine(typewriterCoroutine);
            typewriterCoroutine = null;
        }
        phonePanel.SetActive(false);
        IsPhoneOpen = false;
    }

    public void OnClosePanel()
    {
        OnHangUp();
    }
}
