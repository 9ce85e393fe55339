using UnityEngine;

// A MonoBehaviour whose [ExposeProperty] properties the inspector shows, so that setting one there runs its setter.
public class ExposableMonobehaviour : MonoBehaviour {
}
