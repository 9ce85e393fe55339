/*
 * Each physics step, sets the trail width to a tenth of the root PlayerEntity's curVelMag. For
 * example, a value of 50 gives a width of 5.
 */
using UnityEngine;

namespace Zalritor
{
    public class Contrail : MonoBehaviour
    {
        PlayerEntity pentity;
        TrailRenderer trailRenderer;

        void Start()
        {
            pentity = transform.root.GetComponent<PlayerEntity>();
            trailRenderer = GetComponent<TrailRenderer>();
		}

        void FixedUpdate()
        {
			trailRenderer.widthMultiplier = pentity.curVelMag * 0.1f;
        }
    }
}
