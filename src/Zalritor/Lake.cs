/*
 * Each lake is a trigger volume. Bullets entering it call splash, and the client's driving car
 * sets isInLake when its NetSphere collider enters or exits. While that car is in the lake and
 * below the surface, FixedUpdate keeps the camera above the water, holds the car no deeper than
 * maxDepth and records its depth. Start adds every lake to a shared static list, and disabling or
 * destroying any lake sets that list to null.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Zalritor
{
	public class Lake : MonoBehaviour
	{
		/// <summary>
		/// Later Starts create a fresh list once it has been nulled, so entries added before the
		/// reset are gone.
		/// </summary>
		public static List<Lake> lakes;
		public float minCamHeight = 4;
		public float maxDepth = 3;
		public float underwaterFogDist = 200;
		public Color underwaterFogColor;
		public Transform waterSurfaceTF;
		float waterY;
		mgCar car;
		bool playerIsInWater;
		bool fogEnabledAboveWater;
		BoxCollider boxCol;
		Camera cam;

		void Start()
		{
			if(lakes == null)
			{
				lakes = new List<Lake>();
			}
			
			lakes.Add(this);
			
			cam = Camera.main;
			boxCol = GetComponent<BoxCollider>();
			fogEnabledAboveWater = RenderSettings.fog;
			// The surface height is read once here, so moving waterSurfaceTF later has no effect.
			waterY = waterSurfaceTF.position.y;
		}
		
		void OnDestroy()
		{
			lakes = null;
		}

		void OnDisable()
		{
			lakes = null;
		}

		void OnTriggerEnter( Collider col )
		{
			if ( col.transform.root.tag == "Bullet" ) {
				col.transform.root.GetComponent<mgProjectile>().splash();
				return;
			}

			// The lake's car is the one the client drives now. Bullets are handled before this.
			if ( Game.s.client != null )
				car = Game.s.client.drivingCar; else
				return;
			if (col.transform.root.tag != "Player")
				return;
			// Only the client car's NetSphere collider toggles the lake state.
			if (col.transform.name != "NetSphere")
				return;
			
			if (!car || col.transform.root != car.tf.root)
				return;
			
			car.isInLake = true;
		}

		void OnTriggerExit(Collider col)
		{
			if (col.transform.root.tag != "Player" || Game.s.client == null)
				return;
			car = Game.s.client.drivingCar;
			if (col.transform.name != "NetSphere" || !car || col.transform.root != car.tf.root)
				return;
			
			car.isInLake = false;
		}

		void FixedUpdate()
		{
			// car stays null until a trigger event has run with a client present.
			if ( car == null )
				return;

			if ( !car.isInLake || car.tf.position.y > waterY )
				return;

			// A minCamHeight of zero or less turns the camera clamp off.
			if ( minCamHeight > 0 )
				if ( cam.transform.position.y < waterY + minCamHeight) {
					cam.transform.position = new Vector3( cam.transform.position.x, waterY + minCamHeight, cam.transform.position.z );
				}

			// With waterY 10 and maxDepth 3, a car at y 5 is moved to 7 and underwaterDepth
			// becomes 3.
			if ( car.tf.position.y < waterY - maxDepth )
				car.tf.position = new Vector3( car.tf.position.x, (waterY - maxDepth), car.tf.position.z );

			car.underwaterDepth = waterY - car.tf.position.y;
		}
	}
}
