/*
 * Shows a floating place button for an inventory item. When the button is pressed, it consumes the
 * item, saves it in PlayerPrefs, and reveals the item's model or applies the wallpaper material to
 * the walls. TryPlace stores the item in pendingItemId for OnPlaceButton to use, and Awake
 * restores saved placements unless dev mode is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PlaceableDef
{
    public string itemId;
    public GameObject model;
}

public class PlacementManager : MonoBehaviour
{
    public static PlacementManager Instance;

    public List<PlaceableDef> placeables;
    public GameObject placeButton;
    public Vector2 placeButtonOffset = new Vector2(150f, 0f);

    public Renderer[] wallRenderers;
    public Material wallpaperMaterial;

    string pendingItemId;

    void Awake()
    {
        Instance = this;
        if (placeButton != null)
            placeButton.SetActive(false);
        LoadPlacements();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void LoadPlacements()
    {
        // In dev mode, saved placements are ignored and every model keeps its scene state.
        if (GameManager.Instance != null && GameManager.Instance.devMode) return;

        foreach (var p in placeables)
        {
            if (p.model != null && PlayerPrefs.GetInt("placed_" + p.itemId, 0) == 1)
                p.model.SetActive(true);
        }

        if (wallpaperMaterial != null && PlayerPrefs.GetInt("placed_wallpaper", 0) == 1)
        {
            foreach (var r in wallRenderers)
                r.material = wallpaperMaterial;
        }
    }

    public void TryPlace(string itemId, Vector2 screenPos)
    {
        pendingItemId = itemId;

        if (placeButton != null)
        {
            var btnRT = placeButton.GetComponent<RectTransform>();
            // The button is offset from the touch point and clamped to stay on screen; with a
            // 1920-wide screen and a 200-wide button, x = 1850 + 150 = 2000 is clamped to 1820.
            var target = screenPos + placeButtonOffset;

            float halfW = btnRT.rect.width * 0.5f;
            float halfH = btnRT.rect.height * 0.5f;
            target.x = Mathf.Clamp(target.x, halfW, Screen.width - halfW);
            target.y = Mathf.Clamp(target.y, halfH, Screen.height - halfH);

            btnRT.position = target;
            placeButton.SetActive(true);
        }
    }

    public void OnPlaceButton()
    {
        if (placeButton != null)
            placeButton.SetActive(false);

        // If the item cannot be consumed, nothing is saved and pendingItemId is kept.
        if (!GameManager.Instance.ConsumeItem(pendingItemId, 1))
            return;

        PlayerPrefs.SetInt("placed_" + pendingItemId, 1);
        PlayerPrefs.Save();

        // Wallpaper has no model; it is saved under placed_wallpaper, the key LoadPlacements
        // reads.
        if (pendingItemId == "wallpaper")
        {
            if (wallpaperMaterial != null)
            {
                foreach (var r in wallRenderers)
                    r.material = wallpaperMaterial;
            }
        }
        else
        {
            foreach (var p in placeables)
            {
                // Only the first matching entry is revealed.
                if (p.itemId == pendingItemId && p.model != null)
                {
                    p.model.SetActive(true);
                    break;
                }
            }
        }

        pendingItemId = "";
    }
}
