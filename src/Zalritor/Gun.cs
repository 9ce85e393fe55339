using UnityEngine;

namespace Zalritor
{
    /// <summary>
    /// Turns rotateObj towards the mouse cursor each frame and fires a projectile on left click.
    /// </summary>
    public class Gun : MonoBehaviour
    {
        [SerializeField]
        float speedRot = 1;

        [SerializeField]
        GameObject rotateObj;

        [SerializeField]
        Axis rotateObjAxis;

        [SerializeField]
        GameObject projectileObj;

        [SerializeField]
        Transform launchPosTF; // the missile spawn position on gun barrel

        Transform tf;
        Camera cam;

        void Start()
        {
            tf = transform;
            cam = Camera.main;
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // shoot fired missile
                GameObject bullet = Instantiate(projectileObj, launchPosTF.position, Quaternion.identity);
                // The bullet is aimed along rotateObj's forward, not towards the cursor, so shots
                // follow the current, possibly lagging, rotation.
                bullet.transform.LookAt(bullet.transform.position + rotateObj.transform.forward);
            }


            // Aims at a point 1000 units from the camera along the cursor ray, so nearby geometry
            // under the cursor does not bend the aim.
            Ray rayToMouse = cam.ScreenPointToRay(Input.mousePosition);
            
            Quaternion lookAt = Quaternion.LookRotation((cam.transform.position + rayToMouse.direction * 1000) - tf.position, getLocalRotAxis(tf, rotateObjAxis)) ;         

            // Slerp starts from rotateObj's own rotation, so the turn is smoothed over the frames.
            rotateObj.transform.rotation = Quaternion.Slerp(rotateObj.transform.rotation, lookAt, speedRot * Time.deltaTime);
            // Zeroes roll so the gun never banks.
            rotateObj.transform.localEulerAngles = new Vector3(rotateObj.transform.localEulerAngles.x, rotateObj.transform.localEulerAngles.y, 0);
        }


        /// <summary>
        /// Falls back to world up when the axis matches no case.
        /// </summary>
        public static Vector3 getLocalRotAxis(Transform localTF, Axis axis)
        {
            Vector3 dir = Vector3.up;

            switch (axis)
            {
                case Axis.Forward:
                    dir = localTF.forward;
                    break;

                case Axis.Right:
                    dir = localTF.right;
                    break;

                case Axis.Up:
                    dir = localTF.up;
                    break;
            }

            return dir;
        }
    }


}
