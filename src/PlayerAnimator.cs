/*
 * Drives the character's Animator from its movement and from the static fishing and trading flags,
 * and lets callers start or cancel the interact and turn-on animations. Parameter names are hashed
 * once and reused.
 */
using UnityEngine;
using UnityEngine.AI;

public class PlayerAnimator : MonoBehaviour
{
    static readonly int speedHash = Animator.StringToHash("Speed");
    static readonly int fishingHash = Animator.StringToHash("IsFishing");
    static readonly int tradingHash = Animator.StringToHash("IsTrading");
    static readonly int interactHash = Animator.StringToHash("Interact");
    static readonly int turnOnHash = Animator.StringToHash("TurnOn");

    public string idleStateName = "Idle";
    public string interactStateName = "Lifting";
    public string turnOnStateName = "TurnOn";

    Animator anim;
    NavMeshAgent agent;
    bool wasFishing;
    bool wasTrading;
    Vector3 prevPos;

    void Start()
    {
        anim = GetComponentInChildren<Animator>();
        agent = GetComponent<NavMeshAgent>();
        prevPos = transform.position;
    }

    void Update()
    {
        // Speed comes from how far the transform moved this frame rather than from the agent, so
        // it also reflects positions written in PlayerController's LateUpdate; the 0.1 s damping
        // smooths it.
        float perSec = (transform.position - prevPos).magnitude / Time.deltaTime;
        prevPos = transform.position;
        anim.SetFloat(speedHash, perSec, 0.1f, Time.deltaTime);

        bool fishing = FishingMinigame.IsFishing;
        // The bools are sent only when they change.
        if (fishing != wasFishing)
        {
            anim.SetBool(fishingHash, fishing);
            wasFishing = fishing;
        }

        bool trading = TradeManager.IsTrading;
        if (trading != wasTrading)
        {
            anim.SetBool(tradingHash, trading);
            wasTrading = trading;
        }
    }

    public void PlayInteract()
    {
        // Resetting first drops a trigger still queued from an earlier call, and Play restarts the
        // interact state from its beginning even if it is already playing.
        anim.ResetTrigger(interactHash);
        anim.SetTrigger(interactHash);

        if (!string.IsNullOrEmpty(interactStateName))
        {
            anim.Play(interactStateName, 0, 0f);
        }
    }

    public void PlayTurnOn()
    {
        anim.ResetTrigger(turnOnHash);
        anim.SetTrigger(turnOnHash);
    }

    public void CancelInteract()
    {
        anim.ResetTrigger(interactHash);
        anim.ResetTrigger(turnOnHash);

        // The next state is checked too, so an animation still blending in is also cut back to
        // idle; any other state is left alone.
        AnimatorStateInfo cur = anim.GetCurrentAnimatorStateInfo(0);
        AnimatorStateInfo next = anim.GetNextAnimatorStateInfo(0);
        bool playing = cur.IsName(interactStateName) ||
                       cur.IsName(turnOnStateName) ||
                       next.IsName(interactStateName) ||
                       next.IsName(turnOnStateName);

        if (!playing) return;

        anim.Play(idleStateName, 0, 0f);
    }
}
