/*
 * Keeps a target object near the client. Once it is over 6 seconds old and more than 1000 units
 * from the client, or when a client-fired projectile hits it, it spawns a copy near the client and
 * destroys itself. A hit also credits the client and spawns the detonator.
 */
using UnityEngine;

using Random = UnityEngine.Random;


namespace Zalritor
{
	class Heart : MonoBehaviour
	{
		public GameObject detonator;
		Game g;
		float lifeTime;

		void Start()
		{
			g = FindObjectOfType<Game>();
		}

		void FixedUpdate()
		{
			lifeTime += Time.deltaTime;
			if ( g.hasClient && lifeTime > 6 ) {
				if ( Vector3.Distance( transform.position, g.client.tf.position ) > 1000 )
					die();
			}
		}

		void OnCollisionEnter( Collision col )
		{
			if ( col.gameObject.tag == "projectile" ) {
				print ("ROCKET HIT!");
				if ( col.gameObject.GetComponent<mgProjectile>().pentity.player.isClient )
					explode();
			}
		}

		void explode()
		{
			print( "EXPLODE!" );
			g.client.valentineKill();
			Instantiate( detonator, transform.position, Quaternion.identity );
			die();
		}

		void die()
		{
			// The copy lands 700 to 1099 units ahead of the client, offset -200 to 199 on world x
			// and z, and 300 to 499 above it.
			Instantiate( gameObject, ( g.client.tf.position + g.client.tf.forward * ( 700 + Random.Range( 0, 400 ) ) + new Vector3( Random.Range( -200, 200 ), 350 + Random.Range(-50,150), Random.Range( -200, 200 )) ), Quaternion.identity );
			Destroy( gameObject );
		}
	}
}
