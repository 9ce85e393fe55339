/*
 * Declares an empty Photon-networked component with no fields or methods.
 */
using UnityEngine;

namespace Zalritor{
    public class mgNetBall : Photon.MonoBehaviour{


    }
}
