/*
 * Moves the player with a NavMeshAgent and runs an interaction when the player reaches the chosen
 * Interactable. Start places the player at a named spawn point or on the nearest NavMesh. MoveTo
 * and GoToInteract set destinations, and Update handles turning and arrival. With lockY, the agent
 * only simulates and LateUpdate writes its position at a fixed height.
 */
using UnityEngine;
using UnityEngine.AI;

public class PlayerController : MonoBehaviour
{
    NavMeshAgent agent;
    PlayerAnimator playerAnimator;
    Interactable target;

    [SerializeField] bool lockY;
    [SerializeField] float interactTolerance = 1f;
    float floorY;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        agent.updateRotation = false;
        playerAnimator = GetComponent<PlayerAnimator>();

        if (!string.IsNullOrEmpty(SceneTransitionManager.TargetSpawnId))
        {
            var spawns = Object.FindObjectsByType<SpawnPoint>(FindObjectsSortMode.None);
            foreach (var sp in spawns)
            {
                if (sp.id == SceneTransitionManager.TargetSpawnId)
                {
                    agent.Warp(sp.transform.position);
                    transform.position = sp.transform.position;
                    break;
                }
            }
            // The spawn id is cleared after use, so a later scene load without one does not reuse
            // it.
            SceneTransitionManager.TargetSpawnId = "";
        }
        else
        {
            if (!lockY && NavMesh.SamplePosition(transform.position, out NavMeshHit hit, 5f, NavMesh.AllAreas))
            {
                agent.Warp(hit.position);
            }
        }

        // floorY is taken after any warp, so locked movement keeps the spawn height.
        floorY = transform.position.y;
        if (lockY)
        {
            agent.updatePosition = false;
        }
    }

    void Update()
    {
        // Above 0.1 units per second, the player turns toward its flat velocity by deltaTime × 10
        // of the remaining angle, about one sixth per frame at 60 fps.
        if (agent.velocity.sqrMagnitude > 0.01f)
        {
            Vector3 vel = new Vector3(agent.velocity.x, 0f, agent.velocity.z);
            transform.rotation = Quaternion.Slerp(
                transform.rotation,
                Quaternion.LookRotation(vel),
                Time.deltaTime * 10f);
        }

        if (target == null) return;
        // remainingDistance is not valid while the path is still being computed.
        if (agent.pathPending) return;

        Vector3 toTarget = target.transform.position - transform.position;
        toTarget.y = 0;

        // Either the path distance or the flat straight-line distance counts as arrival; with
        // stoppingDistance 0.5 and tolerance 1, the player interacts within 1.5 units.
        if (agent.remainingDistance <= agent.stoppingDistance + interactTolerance ||
            toTarget.magnitude <= agent.stoppingDistance + interactTolerance)
        {
            agent.ResetPath();
            if (target.isLever)
            {
                playerAnimator?.PlayTurnOn();
            }
            else if (target.isCollectible)
            {
                playerAnimator?.PlayInteract();
            }
            target.Interact();
            // Clearing target makes each interaction fire only once.
            target = null;
        }
    }

    void LateUpdate()
    {
        if (!lockY) return;
        Vector3 pos = agent.nextPosition;
        pos.y = floorY;
        transform.position = pos;
    }

    public void MoveTo(Vector3 point)
    {
        target = null;
        agent.ResetPath();
        if (NavMesh.SamplePosition(point, out NavMeshHit hit, 5f, NavMesh.AllAreas))
            agent.destination = hit.position;
        else
            agent.destination = point;
        playerAnimator?.CancelInteract();
    }

    public void GoToInteract(Interactable obj, Vector3 destination)
    {
        target = obj;
        agent.ResetPath();
        playerAnimator?.CancelInteract();
        // The 100-unit search lets targets placed away from the NavMesh still get a reachable
        // point.
        if (NavMesh.SamplePosition(destination, out NavMeshHit hit, 100f, NavMesh.AllAreas))
            agent.destination = hit.position;
        else
            agent.destination = destination;
    }
}
