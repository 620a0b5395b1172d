/*
 * Runs the balcony finale. The ship is shown only when the finale is active and its outcome is
 * rescue. Tapping the ship types out the dialogue lines one character at a time, then hides the
 * panel, waits, stores the rescue text and loads the ending text scene. The scene change goes
 * through the transition manager when one exists, and otherwise loads the scene directly.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BalconyEnding : MonoBehaviour
{
    public static BalconyEnding Instance;

    public GameObject ship;

    [Header("Диалог")]
    public GameObject dialoguePanel;
    public TMP_Text dialogueText;
    [TextArea] public string[] lines;
    public float typeSpeed = 0.03f;
    public float lineDuration = 1.5f;

    [Header("Финал")]
    [TextArea] public string rescueText = "Вы помогли другим, и другие помогли вам. Вы успешно покинули тонущий маяк.";
    public float pauseBeforeFade = 1.5f;
    public string endingTextScene = "EndingText";

    bool playing;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Both static flags set by EndingManager.TriggerFinale must hold. Otherwise the ship stays
        // hidden and cannot start the dialogue.
        bool rescue = EndingManager.Active && EndingManager.IsRescueEnding;
        if (ship != null) ship.SetActive(rescue);
        if (dialoguePanel != null) dialoguePanel.SetActive(false);
    }

    public void OnShipTapped()
    {
        // Nothing in this class clears playing, so the dialogue runs at most once per scene
        // instance.
        if (playing || dialoguePanel == null || lines == null || lines.Length == 0) return;
        playing = true;
        dialoguePanel.SetActive(true);
        StartCoroutine(PlayDialogue());
    }

    IEnumerator PlayDialogue()
    {
        for (int i = 0; i < lines.Length; i++)
        {
            // Each line restarts from empty. At 0.03 s per character, a 40-character line takes
            // 1.2 s to type and then stays on screen for lineDuration.
            dialogueText.text = "";
            foreach (char c in lines[i])
            {
                dialogueText.text += c;
                yield return new WaitForSeconds(typeSpeed);
            }
            yield return new WaitForSeconds(lineDuration);
        }

        if (dialoguePanel != null) dialoguePanel.SetActive(false);
        yield return new WaitForSeconds(pauseBeforeFade);

        // Stored in the static field before the scene changes, so the ending text screen can read
        // it.
        EndingManager.FinalText = rescueText;
        if (SceneTransitionManager.Instance != null)
            SceneTransitionManager.Instance.GoToScene(endingTextScene);
        else
            SceneManager.LoadScene(endingTextScene);
    }
}
