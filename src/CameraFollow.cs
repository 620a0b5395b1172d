/*
 * A follow camera that keeps a rotatable offset from a target, eases toward it each frame and
 * rises or falls with the water. Mouse drags past a pixel threshold turn the offset and the view
 * together. The scroll wheel and two-finger pinch scale the offset. Input is ignored while fishing
 * or trading. WasDrag lets other code tell a tap from a drag, and the fishing view methods swap in
 * a fixed zoom.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;
    public Transform water;

    public float smooth = 5f;
    public float rotateSpeed = 0.2f;
    public float zoomSpeed = 0.01f;
    public float minZoom = 0.5f;
    public float maxZoom = 2f;

    public float dragThreshold = 15f;
    /// <summary>
    /// Becomes true once the pointer moves more than dragThreshold pixels from where it was
    /// pressed. It is cleared on the next press and on release in LateUpdate.
    /// </summary>
    public bool WasDrag { get; private set; }

    public float fishingZoom = 0.5f;

    /// <summary>
    /// Multiplier on baseOffset, kept within minZoom..maxZoom by the input handlers. A value of 1
    /// is the starting distance.
    /// </summary>
    float zoom = 1f;
    float savedZoom = 1f;

    Vector3 baseOffset;
    Quaternion rot;
    float lastPinch;
    float initialWaterY;

    Vector2 pressPos;
    float moved;

    void Start()
    {
        // Offset and rotation are captured once, so the scene's starting placement sets the
        // camera's angle and distance.
        baseOffset = transform.position - target.position;
        rot = transform.rotation;

        if (water != null)
            initialWaterY = water.position.y;
    }

    void Update()
    {
        if (FishingMinigame.IsFishing) return;
        if (TradeManager.IsTrading) return;

        HandleRotate();
        HandleZoomMouse();
        HandlePinch();
    }

    void HandleRotate()
    {
        // Two touches mean a pinch, so rotation is left to HandlePinch.
        if (Input.touchCount == 2)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            pressPos = Input.mousePosition;
            moved = 0f;
            WasDrag = false;
        }

        if (Input.GetMouseButton(0))
        {
            Vector2 curr = Input.mousePosition;
            moved = Vector2.Distance(curr, pressPos);

            if (moved > dragThreshold)
            {
                WasDrag = true;

                float x = Input.GetAxis("Mouse X");
                // Example: a Mouse X of 2 with rotateSpeed 0.2 at 60 fps gives 2 * 0.2 * 100 / 60
                // ≈ 0.67 degrees of yaw in that frame.
                Quaternion delta = Quaternion.Euler(0, x * rotateSpeed * 100f * Time.deltaTime, 0);

                // Turning the offset and the view by the same delta orbits the camera around the
                // target while the target keeps its place on screen.
                baseOffset = delta * baseOffset;
                rot = delta * rot;
            }
        }
    }

    void LateUpdate()
    {
        // Only the water's vertical change since Start is added. The camera therefore follows the
        // water's rise without depending on the water's absolute height.
        float waterDelta = (water != null) ? water.position.y - initialWaterY : 0f;

        Vector3 tgt = target.position + baseOffset * zoom;
        tgt.y += waterDelta;

        // Each frame closes a fraction smooth * deltaTime of the gap, about 8% at 5 and 60 fps,
        // which gives an eased follow instead of a snap.
        transform.position = Vector3.Lerp(
            transform.position,
            tgt,
            smooth * Time.deltaTime
        );

        transform.rotation = rot;

        // Cleared after all Update calls, so scripts that read WasDrag in the release frame's
        // Update still see the drag.
        if (Input.GetMouseButtonUp(0))
            WasDrag = false;
    }

    void HandleZoomMouse()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");

        if (scroll != 0f)
        {
            // Scrolling forward gives a positive value, which lowers zoom and brings the camera
            // closer.
            zoom -= scroll;
            zoom = Mathf.Clamp(zoom, minZoom, maxZoom);
        }
    }

    void HandlePinch()
    {
        if (Input.touchCount != 2)
            return;

        Touch t0 = Input.GetTouch(0);
        Touch t1 = Input.GetTouch(1);

        float currDist = Vector2.Distance(t0.position, t1.position);

        // When a finger has just touched down, only the reference distance is recorded, so the
        // first pinch frame causes no jump.
        if (t0.phase == TouchPhase.Began || t1.phase == TouchPhase.Began)
        {
            lastPinch = currDist;
            return;
        }

        // Fingers moving apart make delta negative and bring the camera closer. Spreading them 100
        // px with zoomSpeed 0.01 lowers zoom by 1 before clamping.
        float delta = lastPinch - currDist;

        zoom += delta * zoomSpeed;
        zoom = Mathf.Clamp(zoom, minZoom, maxZoom);

        lastPinch = currDist;
    }

    public void EnterFishingView()
    {
        // Enter and Exit must be called in pairs, because a second Enter would save fishingZoom as
        // the value to restore.
        savedZoom = zoom;
        zoom = fishingZoom;
    }

    public void ExitFishingView()
    {
        zoom = savedZoom;
    }
}
