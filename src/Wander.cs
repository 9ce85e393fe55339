/*
 * Moves a NavMeshAgent between random nearby NavMesh points and keeps the Animator's isWalking
 * flag in step. Awake picks a fixed wander radius between 20 and 100 and starts a check every half
 * second. NewDestination sets a target and marks the agent as walking. When the check finds the
 * agent within 4 units of the target, it stops walking and schedules the next NewDestination.
 * teleportToRandomLocation warps the agent near the world origin and starts this cycle after a
 * delay.
 */
using UnityEngine;
using UnityEngine.AI;

public class Wander : MonoBehaviour
{
    private float minYDistFromStartPos = 2;
    private float wanderRadius;
    private float minRadius = 20;
    private float maxRadius = 100;

    private float slowUpdateTime = 0.5f;

    private bool _isWalking;

    NavMeshAgent agent;
    private Vector3 prevPos;

    public bool isWalking {
        get { return _isWalking; }
        set {
            _isWalking = value;
            // Every assignment is pushed to the Animator, so animator must be cached first, as
            // Awake does.
            animator.SetBool("isWalking", _isWalking);
        }
    }
    public Animator animator { get; private set; }

    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
        wanderRadius = Random.Range(minRadius, maxRadius);
        isWalking = false;
        
        // The check first runs half a second after Awake and then every half second.
        InvokeRepeating("SlowUpdate", slowUpdateTime, slowUpdateTime);
    }

    public void NewDestination()
    {
        // Skips choosing a destination while either this component or the agent is disabled, for
        // example after Pedestrian.getEaten.
        if (!isActiveAndEnabled || !agent.isActiveAndEnabled) return;
        
        Vector3 newPos = RandomNavSphere(transform.position, wanderRadius, -1);
        agent.SetDestination(newPos);
        isWalking = true;
    }


    public void teleportToRandomLocation(float area)
    {
        Vector3 newPos = RandomNavSphere(Vector3.zero, area, -1);
        // Rejects points more than 2 units above or below y = 0; the agent then stays where it is
        // and no destination is scheduled.
        if (Mathf.Abs(newPos.y) > minYDistFromStartPos) {
            print("OOPS!  newPos.y>minYDistFromStartPos  "+ newPos.y+">"+minYDistFromStartPos);
            return;
        }
        
        agent.Warp(newPos);
        isWalking = false;
        // Integer Range excludes its max, so the delay is 0, 1, 2 or 3 whole seconds.
        Invoke("NewDestination", Random.Range(0, 4));
    }
    


    public Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
    {
        NavMeshHit navHit;
        // Samples the NavMesh within dist of a random point inside a sphere of radius dist around
        // origin; a mask of -1 allows every area.
        NavMesh.SamplePosition(Random.insideUnitSphere * dist + origin, out navHit, dist, layermask);
        return navHit.position;
    }

    void SlowUpdate()
    {
        if (!isActiveAndEnabled) return;
        if (!isWalking) return;
        
        // Distance moved since the previous check, half a second earlier.
        float movementMag = Vector3.Distance(transform.position, prevPos);
        
        
        if (Vector3.Distance(transform.position, agent.destination) < 4f)
        {
            isWalking = false;
            // Integer Range gives a delay of 1 or 2 seconds.
            Invoke("NewDestination", Random.Range(1, 3));
        }
        
        // Sets the animation flag from actual movement, so a blocked agent shows as idle even
        // while isWalking is still true.
        animator.SetBool("isWalking", movementMag>0.01f);
        
        
        prevPos = transform.position;
    }
}
