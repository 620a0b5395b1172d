/*
 * Shows one icon per point of the game manager's energy. All icons are hidden while trading, the
 * radar, the phone, fishing or any listed panel is open. Icons are only updated when the energy or
 * the hidden state changed since the last frame.
 */
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public GameObject[] icons;
    public GameObject[] hidePanels;

    /// <summary>
    /// -1 differs from any energy of zero or more, so the first frame always draws.
    /// </summary>
    int lastShown = -1;
    bool lastHidden;

    void Update()
    {
        if (GameManager.Instance == null) return;

        int shown = GameManager.Instance.energy;
        bool hidden = PanelOpen();

        if (shown == lastShown && hidden == lastHidden) return;
        lastShown = shown;
        lastHidden = hidden;

        for (int i = 0; i < icons.Length; i++)
        {
            if (icons[i] != null)
                icons[i].SetActive(!hidden && i < shown);
        }
    }

    bool PanelOpen()
    {
        if (TradeManager.IsTrading) return true;
        if (RadarManager.IsRadarOpen) return true;
        if (PhoneManager.IsPhoneOpen) return true;
        if (FishingMinigame.IsFishing) return true;

        if (hidePanels != null)
        {
            foreach (GameObject go in hidePanels)
            {
                if (go != null && go.activeInHierarchy) return true;
            }
        }

        return false;
    }
}
