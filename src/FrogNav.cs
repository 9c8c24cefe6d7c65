/*
 * Makes a frog wander on the server like the bugs, and also hunt: each frame it gathers colliders
 * on rhinoBeetleLayer within detectionRadius. When its timer runs out it picks a random NavMesh
 * destination, then retargets any collider whose name contains "RhinoBeetle" at the faster speed.
 * Within 1 unit it triggers the beetle's death and its own attack, then destroys the beetle after
 * a second. Current position goes to clients by ClientRpc every frame while canMove holds.
 * isRunning carries over between passes and drives both the timer reset and the walk/run animation
 * choice.
 */
using UnityEngine;
using UnityEngine.AI;
using Mirror;

public class FrogNav : NetworkBehaviour
{
    private NavMeshAgent agent;
    private Animator animator;
    private NetworkAnimator networkAnimator;
    private SpriteRenderer spriteRenderer;
    private float timer;

    [SerializeField] private float range = 3f;
    [SerializeField] private float espera = 5f;

    public bool canMove = true;

    /// <summary>
    /// Serves both as the hunt radius and as the minimum hop length wanted for a wander
    /// destination.
    /// </summary>
    [SerializeField] private float detectionRadius = 5f; // Radio para detectar RhinoBeetles
    /// <summary>
    /// Assigned to agent.speed as is, not multiplied; the default gives a speed of 2.
    /// </summary>
    [SerializeField] private float velMultiply = 2f; // velocidad
    [SerializeField] private LayerMask rhinoBeetleLayer;
    /// <summary>
    /// Agent speed captured at Start, restored when a chase ends.
    /// </summary>
    private float velInicial;
    private bool isRunning;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        animator = GetComponent<Animator>();
        networkAnimator = GetComponent<NetworkAnimator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        velInicial = agent.speed;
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
        RpcUpdatePosition(newPosition);
    }

    private Vector3 CalculateNewPosition()
    {
        // Scanned every frame, but used only on frames where the timer has run out.
        Collider2D[] rhinoBeetles = Physics2D.OverlapCircleAll(transform.position, detectionRadius, rhinoBeetleLayer);

        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            Vector3 currentPosition = transform.position;
            Vector3 newPosition = GetRandomPositionOnNavMesh(currentPosition);

            // A short pick is retried once and the second result is kept whatever its length; with
            // range 3 the x/y offset before snapping is at most about 4.24 units, below the
            // default radius of 5.
            if (Vector3.Distance(newPosition, currentPosition) < detectionRadius)
            {
                newPosition = GetRandomPositionOnNavMesh(currentPosition);
            }

            // Si han detectado un RhinoBeetle, cambia el destino
            foreach (Collider2D col in rhinoBeetles)
            {
                // A collider must be on the layer and have a matching name to be chased.
                if (col.gameObject.name.Contains("RhinoBeetle"))
                {
                    agent.speed = velMultiply;
                    newPosition = col.transform.position;
                    isRunning = true;

                    // Vector2 distance ignores z; under 1 unit counts as a catch.
                    if (Vector2.Distance(currentPosition, col.transform.position) < 1f)
                    {           
                        col.gameObject.GetComponent<Animator>().SetTrigger("Death");
                        col.gameObject.GetComponent<NetworkAnimator>().SetTrigger("Death");
                        col.gameObject.GetComponent<BugNavMesh>().canMove = false;
                        animator.SetTrigger("Attack");
                        networkAnimator.SetTrigger("Attack");
                        Destroy(col.gameObject, 1f);
                        // Staying put after a catch makes the distance 0, so every movement
                        // animation bool is cleared.
                        newPosition = currentPosition;
                        isRunning = false;
                        agent.speed = velInicial;
                        // Stopping here keeps later colliders from overriding the catch.
                        break;
                    }
                } else {
                    // A non-matching collider later in the array clears isRunning and speed but
                    // leaves newPosition at the beetle, so the result depends on array order; with
                    // no colliders in range, none of these values change.
                    agent.speed = velInicial;
                    isRunning = false;
                }
            }
            agent.SetDestination(newPosition);
            SyncAnimation(currentPosition, newPosition);

            // Reinicia el temporizador si no se ha detectado un RhinoBeetle
            if (!isRunning)
            {
            timer = Random.Range(0f, espera);
            }
        }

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

        // Each bool needs a direction component over 0.5, a target over 1 unit away, and the
        // matching isRunning state; for direction (0.6, 0.8) at distance 3 while running, RunUp
        // and RunRight are true and every Walk bool is false.
        animator.SetBool("WalkUp", direction.y > 0.5f && Vector2.Distance(currentPosition, targetPosition) > 1f && !isRunning);
        animator.SetBool("WalkRight", (direction.x > 0.5f || direction.x < -0.5f) && Vector2.Distance(currentPosition, targetPosition) > 1f && !isRunning);
        animator.SetBool("RunUp", direction.y > 0.5f && Vector2.Distance(currentPosition, targetPosition) > 1f && isRunning);
        animator.SetBool("RunRight", (direction.x > 0.5f || direction.x < -0.5f) && Vector2.Distance(currentPosition, targetPosition) > 1f && isRunning);
        animator.SetBool("WalkDown", direction.y < -0.5f && Vector2.Distance(currentPosition, targetPosition) > 1f && !isRunning);
        animator.SetBool("RunDown", direction.y < -0.5f && Vector2.Distance(currentPosition, targetPosition) > 1f && isRunning);

        networkAnimator.animator.SetBool("WalkUp", direction.y > 0.5f && Vector2.Distance(currentPosition, targetPosition) > 1f && !isRunning);
        networkAnimator.animator.SetBool("WalkRight", (direction.x > 0.5f || direction.x < -0.5f) && Vector2.Distance(currentPosition, targetPosition) > 1f && !isRunning);
        networkAnimator.animator.SetBool("RunUp", direction.y > 0.5f && Vector2.Distance(currentPosition, targetPosition) > 1f && isRunning);
        networkAnimator.animator.SetBool("RunRight", (direction.x > 0.5f || direction.x < -0.5f) && Vector2.Distance(currentPosition, targetPosition) > 1f && isRunning);
        networkAnimator.animator.SetBool("WalkDown", direction.y < -0.5f && Vector2.Distance(currentPosition, targetPosition) > 1f && !isRunning);
        networkAnimator.animator.SetBool("RunDown", direction.y < -0.5f && Vector2.Distance(currentPosition, targetPosition) > 1f && isRunning);
        

        spriteRenderer.flipX = direction.x < 0;
    }

    private Vector3 GetRandomPositionOnNavMesh(Vector3 currentPosition)
    {
        Vector3 randomPosition = Vector3.zero;
        NavMeshHit hit;
        Vector3 random = new Vector3(Random.Range(-range, range), Random.Range(-range, range), Random.Range(-range, range));

        // With no NavMesh point within 20 units, the zero vector comes back unchanged.
        if (NavMesh.SamplePosition(currentPosition + random, out hit, 20f, NavMesh.AllAreas))
        {
            randomPosition = hit.position;
        }

        return randomPosition;
    }
}
