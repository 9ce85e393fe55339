/*
 * Destroys this bullet hole when the PlayerEntity found among its parents raises OnDeath.
 */
using UnityEngine;

namespace Zalritor
{
    public class BulletHole : MonoBehaviour
    {
		void Start()
		{
			PlayerEntity playerEntity = transform.GetComponentInParents<PlayerEntity>();
			// Holes with no such parent are never removed here.
			if (playerEntity)
            {
				playerEntity.OnDeath.AddListener(playerDied);
            }
		}

		void playerDied()
        {
			Destroy(gameObject);
		}
	}
	
}
