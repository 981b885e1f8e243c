/*
 * Plays a short punch-scale pulse on a menu arrow and restarts it cleanly on each call.
 */
using DG.Tweening;
using UnityEngine;

public class UIMenuArrow : MonoBehaviour
{
    #region Fields

    private Tween arrowTween;
    [SerializeField] private float scaleMultiplier = 0.1f;

    private float baseArrowScale;
    private Vector3 baseScale;

    #endregion

    #region Methods

    private void Awake() {
        baseScale = transform.localScale;
    }

    [ContextMenu("Animate")]
    public void Animate()
    {
        if (arrowTween != null && arrowTween.IsActive())
        {
            arrowTween.Kill();
            arrowTween = null;
        }
        // Restoring the scale captured in Awake stops a killed pulse from leaving the arrow partly
        // scaled.
        transform.localScale = baseScale;
        // Punch size is relative to the base scale, so 0.1 of a scale of 2 adds 0.2.
        arrowTween = transform.DOPunchScale(baseScale * scaleMultiplier, 0.3f, 0, 0);
        // Runs on unscaled time, so the pulse still plays while Time.timeScale is zero.
        arrowTween.SetUpdate(true);
    }

    #endregion
}
