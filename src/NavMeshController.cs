/*
 * Steers this object's NavMeshAgent toward a point 1.7 units below the main camera and retargets
 * about once a second through a repeating slowUpdate that runs while the component is enabled.
 * Setup happens once, on first enable, and gives each instance a sequential id that sets its speed
 * and its spread offset. Any own or parent Rigidbody is kept kinematic, frozen and at the
 * transform's position.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class NavMeshController : MonoBehaviour
{
    NavMeshAgent agent;
    new Rigidbody rb;
    /// <summary>
    /// Shared by all instances, so ids start at 1 and never repeat.
    /// </summary>
    static int cID = 0;
    int id;
    bool inited = false;
    Camera cam;
    bool posInited = false;
    bool spreadOut = false;
    float timeStartedSpreadingOut = 0;

    void Awake()
    {
        // Starts disabled, so init and slowUpdate begin only once the component is enabled.
        enabled = false;
    }

    void init()
    {
        inited = true;
        id = ++cID;
        agent = GetComponent<NavMeshAgent>();
        // Speed scales with id, e.g. id 3 moves at 1.5.
        agent.speed = id / 2f;
        cam = Camera.main;
        rb = GetComponent<Rigidbody>();
        if (!rb)
            rb = gameObject.GetComponentInParent<Rigidbody>();
        if (rb)
        {
            rb.isKinematic = true;
            print("NavMeshController rb.isKinematic = " + rb.isKinematic);
            rb.constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    void OnEnable()
    {
        if (!inited)
            init();
        InvokeRepeating("slowUpdate", 0.1f, 1);

    }

    void OnDisable()
    {
        CancelInvoke();
    }

    public bool placeOnNearestNavMeshPoint()
    {
        NavMeshHit hit;
        // An infinite radius means this fails only when no NavMesh point exists at all.
        if (NavMesh.SamplePosition(transform.position, out hit, Mathf.Infinity, NavMesh.AllAreas))
        {
            agent.Warp(hit.position);
            return true;
        }
        return false;
    }

    void FixedUpdate()
    {
        if (rb)
        {
            rb.position = transform.position;
            rb.isKinematic = true;
            print("NavMeshController rb.isKinematic = " + rb.isKinematic);
            rb.constraints = RigidbodyConstraints.FreezeAll;
        }
    }
    void slowUpdate()
    {
        if (gameObject.activeInHierarchy)
        {
            if (!posInited)
            {
                if (placeOnNearestNavMeshPoint())
                    posInited = true;
                else
                    print("OOPS!  Cannot find nearest navmesh point!");
            }
            Vector3 target = cam.transform.position + Vector3.down * 1.7f;
            // Only the vertical gap is compared.
            float distToCar = Mathf.Abs(transform.position.y - target.y);
            Vector3 offset = Vector3.zero;
            if (distToCar < 1)
            {
                if (!spreadOut)
                {
                    spreadOut = true;
                    timeStartedSpreadingOut = Time.time;
                }
                // Even ids spread 4 units to the camera's right, odd ids to its left.
                if ((id % 2) == 0)
                    offset += cam.transform.right * 4;
                else
                    offset -= cam.transform.right * 4;
                offset += (cam.transform.forward * (id * 3)).ClampY0();
                // The offset grows 0.1 per second, e.g. half after 5 s, and Lerp caps it at full
                // after 10 s.
                offset = Vector3.Lerp(Vector3.zero, offset, (Time.time - timeStartedSpreadingOut) * 0.1f);
                target += offset;
            }
            else
            {
                // Resetting makes the next spread start again from zero offset.
                spreadOut = false;
            }
            agent.SetDestination(target);
        }
    }
}
