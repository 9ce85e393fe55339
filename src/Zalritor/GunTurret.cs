using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Turns the turret on Y and the shaft on X towards gun.aimPos, and animates barrel recoil and
    /// return.
    /// </summary>
    public class GunTurret : MonoBehaviour
    {
		public GameObject fireBlastPrefab; //should be set on each gun tank vehicle prefab
		public Transform aimDummyTF; //should be set on each gun tank vehicle prefab

		[System.NonSerialized]
		public GameObject turretObj;

		[System.NonSerialized]
		public GameObject shaftObj;

		private GameObject gunTipObj;

		public float retractZ = .5f;
		private float gunTipZ;
		public float unRetractSpeed = 2;
		private Vector3 turretIdlePos;

		Transform tf;

		mgGun gun;

		public float shaftClampXrot = 13;


		void Start()
		{
			tf = transform;
			gun = GetComponent<mgGun>();

			// Turret, Shaft and GunTip stay null when the parent has no "Turret" child; FixedUpdate
			// and recoilTurret then leave the gun as it is.
			if (tf.parent.Find("Turret"))
			{
				turretObj = tf.parent.Find("Turret").gameObject;
				shaftObj = turretObj.transform.Find("Shaft").gameObject; //Shaft is a child of the Turret obj
				gunTipObj = shaftObj.transform.Find("GunTip").gameObject; //GunTip is a child of the Shaft
				gunTipZ = gunTipObj.transform.localPosition.z;
				turretIdlePos = turretObj.transform.localPosition;
			}
		}


		void FixedUpdate()
		{
			if(!gun.isEnabled || !turretObj)
            {
				return;
            }

                // LookAt snaps to the target; keeping the old rotation lets Slerp smooth the turn
                // unless the gun is panning.
                Quaternion oldTurretTF = turretObj.transform.localRotation; //save tf state
				turretObj.transform.LookAt(gun.aimPos);
                if (!gun.isPanning)
                {
					turretObj.transform.localRotation = Quaternion.Slerp(oldTurretTF, turretObj.transform.localRotation, gun.speedRotClient * Time.deltaTime);
                }
				// Turret only yaws; pitch belongs to the shaft.
				turretObj.transform.localEulerAngles = new Vector3(0, turretObj.transform.localEulerAngles.y, 0); //remove existing X axis rotation


				Quaternion oldShaftTF = shaftObj.transform.localRotation; //save tf state
				shaftObj.transform.LookAt(gun.aimPos);
				if (!gun.isPanning)
				{
					shaftObj.transform.localRotation = Quaternion.Slerp(oldShaftTF, shaftObj.transform.localRotation, gun.speedRotClient * Time.deltaTime);
				}
				shaftObj.transform.localEulerAngles = new Vector3(shaftObj.transform.localEulerAngles.x, 0, 0); //remove existing Y axis rotation

				//clamp shaft rot
				if (shaftObj.transform.localEulerAngles.x > shaftClampXrot && shaftObj.transform.localEulerAngles.x < 180)
				{
					shaftObj.transform.localEulerAngles = new Vector3(shaftClampXrot, shaftObj.transform.localEulerAngles.y, shaftObj.transform.localEulerAngles.z);
				}

            tf.position = gun.firePoint.transform.position;

            Vector3 gunTipPos = gunTipObj.transform.localPosition;
            //retract gun tip
            if (gunTipPos.z < gunTipZ)
            {
                // The extra 0.7 factor makes the tip return slower than the turret.
                gunTipPos.z = Mathf.Lerp(gunTipPos.z, gunTipZ, (Time.fixedDeltaTime * unRetractSpeed) * .7f);
				gunTipObj.transform.localPosition = gunTipPos;
            }

            //retract back turret gun
            turretObj.transform.localPosition = Vector3.Lerp(turretObj.transform.localPosition, turretIdlePos, Time.fixedDeltaTime * unRetractSpeed);
        }


		/// <summary>
		/// Sets the tip back to -retractZ and pushes the turret twice that along its own Z;
		/// FixedUpdate eases both back.
		/// </summary>
		public void recoilTurret()
        {
			if (!turretObj) return;
			gunTipObj.transform.localPosition = new Vector3(gunTipObj.transform.localPosition.x, gunTipObj.transform.localPosition.y, -retractZ);
			turretObj.transform.Translate(0, 0, -retractZ * 2);
		}


    }
}
