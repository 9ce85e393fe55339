/*
 * Turns the listed objects and components on or off depending on how far the main camera is. The
 * check runs every checkRate seconds from Start, or just once when checkRate is 0 or less.
 * Distances are compared squared, so MaxDist's setter and Start keep maxDistSqr in step with it. A
 * dead PlayerEntity on the same object leaves the current state as it is.
 */
using UnityEngine;

namespace Zalritor {
    public class DisableDist : ExposableMonobehaviour {

        public float checkRate = 1f;
        public GameObject[] objs;
        public MonoBehaviour[] components;


        [SerializeField, HideInInspector]
        private float maxDist;

        [ExposeProperty]
        public float MaxDist {
            get { return maxDist; }
            set { 
                maxDist = value; 
                maxDistSqr = MaxDist * MaxDist; 
            }
        }

        private float maxDistSqr;

        private Transform tf;
        private Transform camTF;
        private PlayerEntity pentity;
        private bool hasPentity;

        private void Start() {
            tf = transform;
            camTF = Camera.main.transform;
            // maxDistSqr is not serialized, so it is rebuilt here from the loaded maxDist.
            maxDistSqr = MaxDist * MaxDist;
            pentity = GetComponent<PlayerEntity>();
            hasPentity = (pentity != null);
            if(checkRate > 0) {
                InvokeRepeating("slowUpdate", 0, checkRate);
            } else
                slowUpdate();
        }

        private void slowUpdate() {
            if(hasPentity && !pentity.isAlive)
                return;

            // The comparison is strict: with MaxDist 100, a camera 120 away gives 14400 > 10000
            // and disables, while exactly 100 counts as near.
            if((tf.position - camTF.position).sqrMagnitude > maxDistSqr) {
                foreach(GameObject obj in objs) 
                    obj.SetActive(false);

                foreach(MonoBehaviour component in components)
                    component.enabled = false;
            } else {
                foreach(GameObject obj in objs) 
                    obj.SetActive(true);

                foreach(MonoBehaviour component in components)
                    component.enabled = true;
            }
        }
    }
}
