/*
 * Loads an addressable scene additively on Start and keeps the handle of a successful load so that
 * UnloadScene can release it later. The loader persists across scene loads so that it can still do
 * this after other scenes change.
 */
using UnityEngine;

using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public AssetReference scene;
 
    AsyncOperationHandle<SceneInstance> handle;
 
    bool unloaded = false;
    
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    
    void Start()
    {
        Addressables.LoadSceneAsync(scene, LoadSceneMode.Additive).Completed += SceneLoadCompleted;
    }
 
    void SceneLoadCompleted(AsyncOperationHandle<SceneInstance> obj)
    {
        if (obj.Status == AsyncOperationStatus.Succeeded) {
            print("Successfully loaded scene!");
            // UnloadScene works from this handle, so it should only be called after a successful
            // load has stored it here.
            handle = obj;
        }
    }
 
    /// <summary>
    /// Unloading the loaded Scene
    /// </summary>
    public void UnloadScene()
    {
        Addressables.UnloadSceneAsync(handle).Completed += op =>
        {
            if (op.Status == AsyncOperationStatus.Succeeded) {
                // Set only once the unload has completed successfully.
                unloaded = true;
                print("Successfully UN-loaded scene!");
            }
        };
    }
}
