/*
 * Each physics step, moves this child transform's local height, and with it the car rigidbody's
 * center of mass, according to how far the car is tilted. It also damps the car's angular velocity
 * more strongly as the tilt grows.
 */
using Zalritor;
using UnityEngine;

using System;

namespace Zalritor {
    public class CenterOfMass : MonoBehaviour {
        [NonSerialized]
        public Transform          tf;
        public float angleMoveYCoef = -1f;
        [Range(0f, 1f)]
        public float angDamp = 0.1f;
        mgCar   car;
        Rigidbody rb;
        Vector3 origPos;
        float origY;
        float ang;
        bool doFixedUpdate;

        void Start () {
            car = GetComponentInParent<mgCar>();
            rb = car.rb;
            tf = transform;
            origPos = tf.localPosition;
            origY = tf.localPosition.y;
            rb.centerOfMass = tf.localPosition;
            // When both settings are zero, FixedUpdate does nothing and the center of mass set in
            // Start is kept.
            doFixedUpdate = angleMoveYCoef!=0 || angDamp!=0;
        }

        void UpdateCenterOfMass () {
            // ang is 0 when the car is level and grows with pitch and roll, up to 2, and it
            // doubles when no wheel touches the ground.
            ang = Mathf.Abs( tf.forward.y ) + Mathf.Abs( tf.right.y );

            if (car.wheelsOnGround == 0) ang = ang * 2;
            
            // Stabilize the car so it doesn't go completely down upside down
            var angularVel = tf.InverseTransformDirection( rb.angularVelocity);
            // Roll is damped most and pitch least. At angDamp 0.1 with ang 1, local z velocity
            // keeps 0.9 and x keeps 0.98.
            angularVel.x = angularVel.x * Mathf.Clamp01(1 - angDamp * ang * 0.2f);
            angularVel.y = angularVel.y * Mathf.Clamp01(1 - angDamp * ang * 0.5f);
            angularVel.z = angularVel.z * Mathf.Clamp01(1 - angDamp * ang * 1);
            rb.angularVelocity = tf.TransformDirection( angularVel );

            // The height offset is ang times angleMoveYCoef; at the default of -1, a tilt of 1
            // lowers the center by one unit.
            tf.localPosition = tf.localPosition.newY(origY + ang * angleMoveYCoef);
            rb.centerOfMass = tf.localPosition;
        }

        void FixedUpdate () {
            if (doFixedUpdate) UpdateCenterOfMass();
        }
    }
}
