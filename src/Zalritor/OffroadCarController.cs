using System;
using UnityEngine;

namespace Zalritor {
	[Serializable]
	public class Offroad_Wheel
	{
		public WheelCollider wheelCollider;
		public bool              Steering;
		public float brakeTorq;
	}

	public class OffroadCarController : ExposableMonobehaviour {
		
		[Range(0,1)]
		public float dampAngVelOnWheelsOff = 0;

		public float airTurboFrict = 0.998f;

		public float extraAirGrav;

		public float upwardGripBias = 1.8f;

		[Space(10)]
		public float tireAngle = 40;
		public float maxSteerVel = 10;
		public float yRotDampCoef = 0.8f;

		public Offroad_Wheel[]  Wheels;

		mgCar car;

		public float MotorPower;
		
		public Transform CenterOfMass;
		
		private Rigidbody rb;

		SuspensionOffroadCar suspension;

		float steerAngle;

		void Start() {

			car = GetComponent<mgCar>();
			rb = GetComponent<Rigidbody>();
			suspension = GetComponent<SuspensionOffroadCar>();

			SetCenterOfMass();
		}

		void FixedUpdate()
		{
			// Counted again every physics step; prevWheelsOnGround is compared below to detect
			// wheels leaving the ground.
			car.wheelsOnGround = 0;

			foreach (Offroad_Wheel v in Wheels)
			{
				
				if (v.wheelCollider.isGrounded) car.wheelsOnGround++;

				//=============
			
				v.wheelCollider.motorTorque = car.engineThrottle * MotorPower;

				steerAngle = car.steer;
				if (v.Steering) v.wheelCollider.steerAngle = steerAngle * tireAngle;
			}

			// if wheels off the ground..  make the Rigidbody dampen so that it doesnt overspin and go flip over backwards. 
			if (dampAngVelOnWheelsOff > 0) {
				if (car.wheelsOnGround < car.prevWheelsOnGround) {
					int dampenNum = car.prevWheelsOnGround - car.wheelsOnGround;
					// Scale shrinks per wheel lost, e.g. damp 0.4 with 4 wheels lost gives 1-0.1*4
					// = 0.6; values above 1 with several lost wheels give a negative scale and
					// reverse the spin.
					float angVelScale = (1-dampAngVelOnWheelsOff/4*dampenNum); //1 - 0.1 * 4  --> 1-0.4
					car.rb.angularVelocity *= angVelScale;
				}
			}




			if (car.wheelsOnGround > 0) {
				//FORWARD FORCE! ============================
				//only accelerate if wheels are touching the ground
				Vector3 force = car.tf.forward * car.engineThrottle * rb.mass * car.throttleCoef;
				//dont let nose go up too high on slopes
				if (car.tf.forward.y > 0) {
					//if car is going up, bring the force direction closer to flat ground
					 force.y /= (1 + car.tf.forward.y * upwardGripBias);
				}
				rb.AddForce(force); 
			} 
			

			//Turbo forward power! when turbo turned ON ============================
			if (car.turboActive) {
				float velZ = Mathf.Abs(car.relativeVelocity.z);
				// In the air, turbo weakens with speed, e.g. coef 0.5 at 40 forward speed gives
				// 50/50 = 1; on the ground the full factor 1 is used.
				float airTurboPortion = (car.airTurboCoef*100) / (velZ + 10);
				float turboPortion = car.wheelsOnGround > 0?1: airTurboPortion;
				Vector3 force = car.tf.forward * rb.mass * turboPortion * car.turboThrottleCoef;
				//dont let nose go up too high on slopes
				if (car.wheelsOnGround > 0 && car.tf.forward.y > 0) {
					//if car is going up, bring the force direction closer to flat ground
					 force.y /= (1 + car.tf.forward.y * upwardGripBias);
				}
				car.rb.AddForce(force, ForceMode.Force); 
			}
			
			
			//STEERING 
			Vector3 angVel = transform.InverseTransformDirection(rb.angularVelocity);
			float angVelFrictCoef = 1;
			float ySteerDir = 1; //can be used to spin in the wrong direction
			float steerInput = car.steer;
			if (car.wheelsOnGround == 0) {
				// With air steering off, the factor 0 stops all yaw spin while airborne.
				angVelFrictCoef = car.canSteerInAir?car.airSteerFrict:0;
				if (extraAirGrav != 0) rb.AddForce(Vector3.down*extraAirGrav, ForceMode.Acceleration);

			} else {
				// Coasting without a change of steer side keeps ySteerDir at 1.
				if(car.throttle == 0 && Mathf.Sign(car.prevSteerDir) == Mathf.Sign(car.steer) ) {
					 
				} else {	 
				  	//when moving forward, press left = steer in angular left direction
				  	//when in reverse, press left = steer in angular right direction	
					if (car.throttle >=0 && car.relativeVelocity.z > 0) {
						ySteerDir = 1;
					} else if (car.throttle <0){
						ySteerDir = -1;
					}	
				}
			  	car.prevSteerDir = car.steer;	
				
			}

			car.prevSteerDir = car.steer;
			 
			// Faster driving cuts yaw toward the floor 0.001; e.g. speed 20 with coef 0.04 gives
			// 0.2.
			float dotY = 1 - Mathf.Abs(car.relativeVelocity.z) * car.rotSpeedToVelCoef;
			//don't allow to vanish
			if (dotY < 0.001f) dotY = 0.001f;

			if (Mathf.Abs(angVel.y) < maxSteerVel) {
				// Steer input is added only under the speed cap, but the damping below always
				// applies.
				angVel.y += steerAngle  * ySteerDir * car.steerCoef;
			}
	 		 
				angVel.y *= yRotDampCoef;
				angVel.y *= dotY  * angVelFrictCoef;
			rb.angularVelocity= transform.TransformDirection(angVel);
			 


			//friction plus brakes ============================
			if (car.wheelsOnGround > 0) {
				Vector3 vel = transform.InverseTransformVector(rb.velocity);
				vel.x *= car.groundFrict;
				vel.z *= car.groundFrict;
				// Ground friction works in local axes, so sideways slip and forward speed shrink
				// and the vertical axis is left alone.
				rb.velocity = transform.TransformVector(vel);
			} else {
				// Air friction works in world axes, so gravity's vertical speed is never damped.
				Vector3 vel = rb.velocity;
				vel.x *= car.airFrict;
				vel.z *= car.airFrict;
				if (car.turboActive) {
					vel.x *= airTurboFrict;
					vel.z *= airTurboFrict;
				}
				rb.velocity = vel;
			}
		}

		void SetCenterOfMass() {
			if (CenterOfMass == null) {
				return;
			}
			//this is only checking for the local position! The World position is diff!
			if (transform.InverseTransformPoint(CenterOfMass.position) == rb.centerOfMass) {
				//do nothing since they're the same, 
			} else {
				rb.centerOfMass = transform.InverseTransformPoint(CenterOfMass.position);
			
			}
		  
		}


	}
}
