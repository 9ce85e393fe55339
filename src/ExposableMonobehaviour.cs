using UnityEngine;

// Base of the behaviours whose [ExposeProperty] properties the inspector shows, so a property's setter runs when it is edited.
public class ExposableMonobehaviour : MonoBehaviour {
}
