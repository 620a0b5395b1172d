/*
 * Waits a short delay, then types the stored final text one character at a time. After that it
 * shows a menu button, which resets the game and loads the main menu.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndingTextScreen : MonoBehaviour
{
    public TMP_Text text;
    public GameObject menuButton;
    [TextArea] public string fallbackText = "";
    public float startDelay = 0.6f;
    public float typeSpeed = 0.04f;
    public float delayBeforeButton = 1f;

    public string menuScene = "MainMenu";

    void Start()
    {
        if (menuButton != null) menuButton.SetActive(false);
        if (text != null) text.text = "";

        StartCoroutine(Run());
    }

    IEnumerator Run()
    {
        yield return new WaitForSeconds(startDelay);

        // Uses the inspector text when no ending text was stored, for example when this scene is
        // opened directly.
        string src = string.IsNullOrEmpty(EndingManager.FinalText)
            ? fallbackText
            : EndingManager.FinalText;

        if (text != null)
        {
            foreach (char c in src)
            {
                text.text += c;
                // At 0.04 s per character, a 100-character text takes 4 s to type.
                yield return new WaitForSeconds(typeSpeed);
            }
        }

        yield return new WaitForSeconds(delayBeforeButton);

        if (menuButton != null) menuButton.SetActive(true);
    }

    public void OnMenuButton()
    {
        // The game state is reset before the menu scene starts loading.
        if (GameManager.Instance != null)
            GameManager.Instance.ResetForNewGame();

        SceneManager.LoadScene(menuScene);
    }
}
