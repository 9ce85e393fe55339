/*
 * Raises the landing gear above an altitude of 50 and lowers it below 40, for the client's car
 * only. Between the two heights the gear keeps its state, so it does not flicker at one boundary.
 */
using Zalritor;
using UnityEngine;

namespace Zalritor {
    /// <summary>
    /// Controls the landing gear animation
    /// </summary>
    public class LandingGear : MonoBehaviour {
        enum GearState {
            /// <summary>
            /// These values are passed as integers to the Animator's "GearState" parameter.
            /// </summary>
            Raised = -1,
            Lowered = 1
        }
        private float raiseAtAltitude = 50f;
        private float lowerAtAltitude = 40f;

        Animator animator;
        mgCar car;
        Rigidbody rb;
        GearState state = GearState.Lowered;

        void Start () {
            car = transform.root.GetComponent<mgCar>();
            rb = car.GetComponent<Rigidbody>();
            animator = GetComponent<Animator>();
        }

        void Update () {
            if (!this.car.player.isClient) return;

            if (state == GearState.Lowered && car.altitude > raiseAtAltitude)
                state = GearState.Raised;

            if (state == GearState.Raised && car.altitude < lowerAtAltitude)
                state = GearState.Lowered;

            // Set every frame, even when the state has not changed.
            animator.SetInteger("GearState", (int)state);
        }
    }
}
