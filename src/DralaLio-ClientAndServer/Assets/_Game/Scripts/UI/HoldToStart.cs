/*
 * Fills a UI image while the menu's A button is held and drains it when released. Once the fill is
 * full, it fires onValidate and plays a punch-scale tween on the holder, and that tween's
 * completion calls Reset. While validationTween is set, Update ignores input, so clearing it in
 * Reset is what re-arms the control.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HoldToStart : MonoBehaviour {

    #region Fields

    public GameObject fillHolder;
    public Image fill;

    public float fillSpeed;
    public float unfillSpeed;

    public float validationDuration;
    public float validationPunchForce;
    public Sequence validationTween;

    public UnityEvent onValidate;
    #endregion

    #region Methods

    public void Start() {
        Reset();
    }

    public void Reset() {
        validationTween = null;
        fill.fillAmount = 0;
    }

    public void Update() { 

        // Blocks filling and draining for the whole validation animation, until Reset clears the
        // tween.
        if (validationTween != null) {
            return;
        }

        if (SingletonMB<MenuInputManager>.Instance.ButtonAHold()) {
            Fill();
        }
        else if (fill.fillAmount > 0) {
            UnFill();
        }
    }

    public void UnFill() {
        fill.fillAmount -= unfillSpeed * Time.deltaTime;
    }
    public void Fill() {
        // Validation fires on the frame after the fill reaches 1, because the increment comes
        // after this check.
        if (fill.fillAmount >= 1) {
            Validate();
            return;
        }

        fill.fillAmount += fillSpeed * Time.deltaTime;
    }

    public void Validate() {
        InvokeOnValidate();
        StartValidationTween();
    }

    private void InvokeOnValidate() {
        if (onValidate != null) {
            onValidate.Invoke();
        }
    }
    public Sequence StartValidationTween() {
        if(validationTween != null && validationTween.IsPlaying()) {
            validationTween.Kill(false);
        }
        Sequence seq = DOTween.Sequence();
        // Punches the holder's scale by validationPunchForce on each axis over validationDuration,
        // with a vibrato of 10.
        seq.Append(fillHolder.transform.DOPunchScale(Vector3.one * validationPunchForce, validationDuration, 10));
        seq.OnComplete(Reset);

        validationTween = seq;
        return validationTween;
    }

    #endregion
}
