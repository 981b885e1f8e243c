/*
 * Plays the sound manager's hover sound whenever the event system selects this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnSelected : MonoBehaviour, ISelectHandler {

    public void OnSelect(BaseEventData eventData) {
        PlaySound();
    }

    public void PlaySound() {
        SingletonMB<SoundManagerDralaLio>.Instance.PlayOnHover();
    }
}
