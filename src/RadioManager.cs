/*
 * Plays the day's radio message after the player pays to listen: a static sound, then the text
 * typed letter by letter, held on screen and then hidden. Begin shows the listen button,
 * OnListenButton spends energy and calls Play, and isPlaying blocks a second playback until
 * PlayRoutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class RadioManager : MonoBehaviour
{
    public static RadioManager Instance;

    public List<string> dayMessages = new List<string>();
    public AudioClip staticClip;
    public TMP_Text radioText;
    public GameObject listenButton;
    public int listenEnergyCost = 1;

    public float typeSpeed = 0.05f;
    public float displayDuration = 3f;

    AudioSource audioSource;
    bool isPlaying;

    void Awake()
    {
        Instance = this;
        audioSource = GetComponent<AudioSource>();

        if (radioText != null)
            radioText.gameObject.SetActive(false);

        if (listenButton != null)
            listenButton.SetActive(false);
    }

    public void Begin()
    {
        // While a message is playing, the listen button is not offered again.
        if (isPlaying) return;
        if (listenButton != null)
            listenButton.SetActive(true);
    }

    public void OnListenButton()
    {
        if (listenButton != null)
            listenButton.SetActive(false);

        if (GameManager.Instance != null && !GameManager.Instance.SpendEnergy(listenEnergyCost))
            return;

        Play();
    }

    public void Play()
    {
        if (isPlaying) return;
        string msg = GetMessage();
        if (string.IsNullOrEmpty(msg)) return;
        StartCoroutine(PlayRoutine(msg));
    }

    string GetMessage()
    {
        // Days past the end of the list repeat the last message; an empty list gives "", and Play
        // does nothing.
        int day = (GameManager.Instance != null ? GameManager.Instance.day : 1) - 1;
        if (day >= 0 && day < dayMessages.Count)
            return dayMessages[day];
        if (dayMessages.Count > 0)
            return dayMessages[dayMessages.Count - 1];
        return "";
    }

    IEnumerator PlayRoutine(string message)
    {
        isPlaying = true;

        if (staticClip != null && audioSource != null)
        {
            audioSource.PlayOneShot(staticClip);
            // Typing waits for the whole static clip to finish.
            yield return new WaitForSeconds(staticClip.length);
        }

        if (radioText != null)
        {
            radioText.enabled = true;
            radioText.text = "";
            radioText.gameObject.SetActive(true);

            foreach (char c in message)
            {
                radioText.text += c;
                yield return new WaitForSeconds(typeSpeed);
            }

            // For example, a 20-character message at 0.05 s per character takes about 1 s to type
            // and then stays for 3 s.
            yield return new WaitForSeconds(displayDuration);

            radioText.gameObject.SetActive(false);
        }

        isPlaying = false;
    }
}
