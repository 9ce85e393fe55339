using UnityEngine;
using Exploder;
using Exploder.Utils;

/// <summary>
/// Explodes its own object as soon as it starts, through the shared exploder.
/// </summary>
public class QuickStart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        //Explode this gameobject
        ExploderSingleton.ExploderInstance.ExplodeObject(gameObject);
    }
}
