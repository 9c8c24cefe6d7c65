/*
 * Makes a bug wander on the server by handing its NavMeshAgent a random NavMesh point near it
 * after a random wait, and by setting direction animation bools and sprite flip to match. Every
 * frame while canMove is true, the server sends the transform's current position to clients
 * through a ClientRpc, so clients follow the agent that moves on the server. BugDeath and FrogNav
 * clear canMove to freeze the bug while it dies.
 */
using UnityEngine;
using UnityEngine.AI;
using Mirror;

public class BugNavMesh : NetworkBehaviour
{
    private NavMeshAgent agent;
    private Animator animator;
    private NetworkAnimator networkAnimator;
    private SpriteRenderer spriteRenderer;
    private float timer;

    [SerializeField] private float range = 3f;
    /// <summary>
    /// Upper bound, in seconds, of the random wait between new destinations.
    /// </summary>
    [SerializeField] private float espera = 5f;

    public bool canMove = true;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        // Turning these off stops the agent from rotating the transform or aligning it to its own
        // up axis; facing is shown by flipX instead.
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        animator = GetComponent<Animator>();
        networkAnimator = GetComponent<NetworkAnimator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // A random first wait staggers bugs so they do not all pick destinations on the same
        // frame.
        timer = Random.Range(0f, espera);
    }

    void Update()
    {
        if (canMove && isServer)
        {
            UpdatePosition();
        }
    }

    [Server]
    private void UpdatePosition()
    {
        Vector3 newPosition = CalculateNewPosition();
        // Sent every server frame, whether or not a new destination was picked.
        RpcUpdatePosition(newPosition);
    }

    private Vector3 CalculateNewPosition()
    {
        Vector3 newPosition = Vector3.zero;

        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            Vector3 currentPosition = transform.position;
            newPosition = GetRandomPositionOnNavMesh(currentPosition);

            agent.SetDestination(newPosition);
            SyncAnimation(currentPosition, newPosition);

            timer = Random.Range(0f, espera);
        }

        // The new destination goes only to the agent; callers get the current position, which the
        // agent has moved so far.
        return transform.position;
    }

    [ClientRpc]
    private void RpcUpdatePosition(Vector3 newPosition)
    {
        transform.position = newPosition;
    }

    private void SyncAnimation(Vector3 currentPosition, Vector3 targetPosition)
    {
        Vector2 direction = (targetPosition - currentPosition).normalized;

        animator.SetBool("Up", direction.y > 0.5f);
        // "Right" covers both sideways directions and flipX tells them apart; for direction (-0.8,
        // 0.6), Up and Right are true, Down is false and flipX is true.
        animator.SetBool("Right", direction.x > 0.5f || direction.x < -0.5f);
        animator.SetBool("Down", direction.y < -0.5f);

        networkAnimator.animator.SetBool("Up", direction.y > 0.5f);
        networkAnimator.animator.SetBool("Right", direction.x > 0.5f || direction.x < -0.5f);
        networkAnimator.animator.SetBool("Down", direction.y < -0.5f);
        

        spriteRenderer.flipX = direction.x < 0;
    }

    private Vector3 GetRandomPositionOnNavMesh(Vector3 currentPosition)
    {
        Vector3 randomPosition = Vector3.zero;
        NavMeshHit hit;
        // Each axis gets an offset in [-range, range], z included.
        Vector3 random = new Vector3(Random.Range(-range, range), Random.Range(-range, range), Random.Range(-range, range));

        // If no NavMesh point lies within 20 units of the sampled spot, the zero vector is
        // returned as is.
        if (NavMesh.SamplePosition(currentPosition + random, out hit, 20f, NavMesh.AllAreas))
        {
            randomPosition = hit.position;
        }

        return randomPosition;
    }
}
