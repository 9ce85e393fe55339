using UnityEngine;

public class DisableRenderer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
       // Hides only the visuals; colliders and scripts on the object stay active.
       GetComponent<Renderer>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
