/*
 * Runs a pedestrian that wanders the NavMesh, using one randomly chosen child as its visible body.
 * Awake caches the Wander, NavMeshAgent and Animator components and the main camera, then
 * schedules a distance check once per second. Start activates the chosen child and calls revive,
 * which turns movement back on and teleports the pedestrian. getEaten switches movement and
 * animation off. The distance check hides the body beyond 80 units from the camera and shows it
 * again when it comes back within range.
 */
using UnityEngine;
using UnityEngine.AI;
using System;

[RequireComponent(typeof(Wander))]
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
public class Pedestrian : MonoBehaviour
{
    private GameObject childTypeObj;
    Wander wander;
    NavMeshAgent agent;
    Animator anim;
    Rigidbody rb;
    Camera cam;
    private float cullDist = 80;
    bool componentsEnabled = true;
    private bool isVisible = true;

    void Awake()
    {
        wander = GetComponent<Wander>();
        agent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        cam = Camera.main;
        
        InvokeRepeating("slowUpdate", 1.1f, 1f);
    }

    void Start()
    {
        // Integer Range excludes its max, so any index from 0 to childCount-1 can be picked; the
        // object needs at least one child.
        int childIndex = UnityEngine.Random.Range(0, transform.childCount);
        childTypeObj = transform.GetChild(childIndex).gameObject;
        childTypeObj.SetActive(true);
        
        revive();
    }

    private void enableComponents(bool b)
    {
        wander.enabled = b;
        agent.enabled = b;
        anim.enabled = b;
        componentsEnabled = b;
    }

    public void getEaten()
    {
        enableComponents(false);
    }

    public void revive()
    {
        enableComponents(true);
        // Warps to a random NavMesh point within 200 units of the world origin.
        wander.teleportToRandomLocation(200);
    }


    void slowUpdate()
    {
        // Only the visual child is toggled here; the Wander, agent and animator keep running while
        // the body is hidden.
        if (Vector3.Distance(transform.position, cam.transform.position) > cullDist)
        {
            if (isVisible)
            {
                isVisible = false;
                childTypeObj.SetActive(false);
                return;
            }
        }
        else
        {
            if (!isVisible)
            {
                isVisible = true;
                childTypeObj.SetActive(true);
            }
        }
    }


}
