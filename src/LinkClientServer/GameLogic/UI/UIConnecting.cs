/*
 * Spins the connecting indicator every frame and leaves the online section when the B button is
 * pressed.
 */
using UnityEngine;

public class UIConnecting : MonoBehaviour
{
    [SerializeField]
    private Transform connectingCercle;

    // Update is called once per frame
    void Update()
    {
        // Scaling by deltaTime gives 1000 degrees per second about the local z axis, about 16.7
        // degrees per frame at 60 fps.
        connectingCercle.Rotate(Vector3.forward * Time.deltaTime * 1000);
        
        if (SingletonMB<MenuInputManager>.Instance.ButtonBDown())
        {
            SingletonMB<UIOnlineManager>.Instance.ExitOnlineSection();
        }
    }
}
