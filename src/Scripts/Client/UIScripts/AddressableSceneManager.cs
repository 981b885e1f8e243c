using UnityEngine;
using UnityEngine.SceneManagement;

public class AddressableSceneManager : SingletonMB<AddressableSceneManager>
{
    public GameObject unloadOnMainMenuLoad;

    [SerializeField] private string mainMenuAddress = "MainMenu";

    public void LoadAddressableLevel(string address, bool single)
    {
        if (address == mainMenuAddress && unloadOnMainMenuLoad != null)
        {
            Destroy(unloadOnMainMenuLoad);
        }
        SceneManager.LoadScene(address, single ? LoadSceneMode.Single : LoadSceneMode.Additive);
    }
}
