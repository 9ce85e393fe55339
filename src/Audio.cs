/*
 * Plays a clip once on a new GameObject whose WaitForDestroy lifeTime is set to the clip's length.
 */
using UnityEngine;

public class Audio : MonoBehaviour
{
    public static void Play(AudioClip clip, float vol=1) {
        GameObject obj = new GameObject ("AudioObj");
        obj.AddComponent<AudioSource> ().PlayOneShot (clip, vol);
        obj.AddComponent<WaitForDestroy> ().lifeTime = clip.length;
    }
    
}
