/*
 * A UI minigame in which the player drags a ship across a play area to a port while obstacles
 * bounce around inside it. Each enable puts the ship back at its start, clears old obstacles and
 * trail dots and spawns a new random set. Each frame moves the obstacles and then handles input.
 * Touching an obstacle shows a result panel with retry and exit, and reaching the port reports
 * completion to the radar manager. All distances are measured in the play area's local anchored
 * space.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CourseMiniGame : MonoBehaviour
{
    [Header("Настройки")]
    public int obstacleCount = 4;
    public float obstacleSpeed = 60f;
    public float collisionRadius = 25f;
    public float obstacleVisualRadius = 25f;
    public float portRadius = 35f;
    public float trailInterval = 0.05f;

    [Header("Игровое поле")]
    public RectTransform playArea;

    [Header("Элементы")]
    public RectTransform ship;
    public RectTransform port;
    public GameObject obstaclePrefab;
    public GameObject trailDotPrefab;

    [Header("Результат")]
    public GameObject resultPanel;
    public TMP_Text resultText;

    /// <summary>
    /// directions[i] belongs to obstacles[i]. Both lists are cleared and filled together so their
    /// indices stay paired.
    /// </summary>
    List<RectTransform> obstacles = new List<RectTransform>();
    List<Vector2> directions = new List<Vector2>();
    List<GameObject> trailDots = new List<GameObject>();

    bool dragging;
    bool gameActive;
    float trailTimer;

    Vector2 shipStart;
    Canvas canvas;

    void Awake()
    {
        canvas = GetComponentInParent<Canvas>();
        // Captured once, so every round starts the ship from the place it has in the scene.
        shipStart = ship.anchoredPosition;
    }

    void OnEnable()
    {
        // Runs on every enable, so reopening the minigame starts a new round.
        StartGame();
    }

    void StartGame()
    {
        ship.anchoredPosition = shipStart;
        ClearTrail();
        ClearObstacles();
        SpawnObstacles();

        resultPanel.SetActive(false);
        gameActive = true;
        dragging = false;
        trailTimer = 0f;
    }

    void ClearTrail()
    {
        foreach (GameObject dot in trailDots)
            Destroy(dot);
        trailDots.Clear();
    }

    void ClearObstacles()
    {
        foreach (RectTransform o in obstacles)
            Destroy(o.gameObject);

        obstacles.Clear();
        directions.Clear();
    }

    void SpawnObstacles()
    {
        Rect area = playArea.rect;
        float r = obstacleVisualRadius;

        for (int i = 0; i < obstacleCount; i++)
        {
            GameObject go = Instantiate(obstaclePrefab, playArea);
            RectTransform rt = go.GetComponent<RectTransform>();

            // X stays one visual radius in from the side edges. Y is scaled to 60% of the area's
            // bounds: for an area from -200 to 200 this gives -120 to 120.
            rt.anchoredPosition = new Vector2(
                Random.Range(area.xMin + r, area.xMax - r),
                Random.Range(area.yMin * 0.6f, area.yMax * 0.6f)
            );

            obstacles.Add(rt);
            // A unit vector, so every obstacle moves at the same obstacleSpeed.
            directions.Add(Random.insideUnitCircle.normalized);
        }
    }

    void Update()
    {
        if (!gameActive) return;

        MoveObstacles();
        HandleInput();
    }

    void MoveObstacles()
    {
        Rect area = playArea.rect;
        float r = obstacleVisualRadius;

        for (int i = 0; i < obstacles.Count; i++)
        {
            Vector2 pos = obstacles[i].anchoredPosition;
            pos += directions[i] * obstacleSpeed * Time.deltaTime;

            Vector2 dir = directions[i];

            // An axis is reversed once the position passes the inset edge, and the step already
            // taken is kept. The next frames move the obstacle back inward.
            if (pos.x < area.xMin + r || pos.x > area.xMax - r)
                dir.x *= -1f;

            if (pos.y < area.yMin + r || pos.y > area.yMax - r)
                dir.y *= -1f;

            directions[i] = dir;
            obstacles[i].anchoredPosition = pos;
        }
    }

    void HandleInput()
    {
        // Screen-to-local conversion needs a null camera on an overlay canvas and the canvas
        // camera in the other modes.
        Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay
            ? null
            : canvas.worldCamera;

        if (Input.GetMouseButtonDown(0))
        {
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                playArea,
                Input.mousePosition,
                cam,
                out local
            );

            // A drag only starts when the press lands within 40 units of the ship, so presses
            // elsewhere are ignored.
            if (Vector2.Distance(local, ship.anchoredPosition) < 40f)
                dragging = true;
        }

        if (Input.GetMouseButtonUp(0))
            dragging = false;

        if (!dragging)
            return;

        Vector2 target;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            playArea,
            Input.mousePosition,
            cam,
            out target
        );

        // The ship goes exactly to the pointer each frame rather than moving at a set speed.
        ship.anchoredPosition = target;

        trailTimer += Time.deltaTime;
        // Drops one dot per trailInterval of dragging, about 20 per second at 0.05 s. The dots
        // stay until the next round clears them.
        if (trailTimer >= trailInterval)
        {
            trailTimer = 0f;

            GameObject dot = Instantiate(trailDotPrefab, playArea);
            dot.GetComponent<RectTransform>().anchoredPosition = target;
            trailDots.Add(dot);
        }

        // Collisions are only tested while dragging, so an obstacle crossing a ship that is not
        // held does nothing.
        foreach (RectTransform o in obstacles)
        {
            if (Vector2.Distance(ship.anchoredPosition, o.anchoredPosition) < collisionRadius)
            {
                Lose();
                return;
            }
        }

        // Tested after the obstacles, so a frame that touches both an obstacle and the port counts
        // as a loss.
        if (Vector2.Distance(ship.anchoredPosition, port.anchoredPosition) < portRadius)
            Win();
    }

    void Win()
    {
        gameActive = false;
        dragging = false;
        // No result panel is shown on a win. If there is no radar manager, the round simply stops.
        RadarManager.Instance?.CompleteCourse();
    }

    void Lose()
    {
        gameActive = false;
        dragging = false;

        resultPanel.SetActive(true);
        resultText.text = "Маршрут не проложен";
    }

    public void OnRetry()
    {
        StartGame();
    }

    public void OnExit()
    {
        // Deactivating the object means the next activation runs OnEnable and starts a new round.
        gameObject.SetActive(false);
        RadarManager.Instance?.OnCloseButton();
    }
}
