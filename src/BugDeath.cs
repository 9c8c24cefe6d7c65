/*
 * Kills the bug on each client's own copy when a Player-layer collider is within 0.5 units or a
 * Frog-layer collider within 2.5 units. The check runs every physics step.
 */
using UnityEngine;
using Mirror;

public class BugDeath : NetworkBehaviour
{
    private Animator animator;
    private NetworkAnimator networkAnimator;

    [SerializeField] private float range = 3f;

    void Start()
    {
        animator = GetComponent<Animator>();
        networkAnimator = GetComponent<NetworkAnimator>();
    }

    void FixedUpdate()
    {
        if (isClient)
        {
            CheckForPlayerAndDie(transform.position);
        }
    }

    // Run by each client on its own copy: no RPC, so pure clients check too and nothing is sent.
    private void CheckForPlayerAndDie(Vector3 currentPosition)
    {
        float checkRadius = 0.5f;
        int playerLayer = LayerMask.GetMask("Player");
        int frogLayer = LayerMask.GetMask("Frog");

        if (Physics2D.OverlapCircle(currentPosition, checkRadius, playerLayer) != null)
        {
            gameObject.GetComponent<BugNavMesh>().canMove = false;
            animator.SetTrigger("Death");
            // The trigger is set on the local Animator and on the one the NetworkAnimator wraps.
            networkAnimator.animator.SetTrigger("Death");
            // The one-second delay leaves time for the death animation; if both checks match in
            // one step, destruction is scheduled twice.
            Destroy(gameObject, 1f);
        }
        // Frogs are caught from five times the player radius: 0.5 * 5 = 2.5 units.
        if (Physics2D.OverlapCircle(currentPosition, checkRadius * 5, frogLayer) != null)
        {
            gameObject.GetComponent<BugNavMesh>().canMove = false;
            animator.SetTrigger("Death");
            networkAnimator.animator.SetTrigger("Death");
            Destroy(gameObject, 1f);
        }
    }
}
