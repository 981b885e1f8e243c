/*
 * Loads a scene, named by the address string, through SceneManager: with single it replaces every
 * open scene, otherwise it is added.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AddressableSceneManager : SingletonMB<AddressableSceneManager>
{
    public GameObject unloadOnMainMenuLoad;

    public void LoadAddressableLevel(string address, bool single)
    {
        SceneManager.LoadScene(address, single ? LoadSceneMode.Single : LoadSceneMode.Additive);
    }
}
