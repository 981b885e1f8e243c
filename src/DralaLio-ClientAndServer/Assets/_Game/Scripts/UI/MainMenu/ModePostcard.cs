/*
 * Menu card for one game mode: it shows the title, picture and round count, and turns over to a
 * settings side. SetMode stores the GameModeData and fills the labels. LeftTrigger and
 * RightTrigger then change roundCount on that same stored object, within the configured range.
 * Show resets scale and faces the picture side; Hide tweens the card to zero scale.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModePostcard : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private GameObject imageSide;
    [SerializeField] private GameObject settingsSide;
    [SerializeField] private TextMeshProUGUI roundCountText;
    [SerializeField] private float flipDuration = 0.4f;
    [SerializeField] private int minRoundCount = 1;
    [SerializeField] private int maxRoundCount = 9;

    private GameModeData mode;

    public void SetMode(GameModeData modeData)
    {
        mode = modeData;
        title.text = modeData.displayName;
        image.sprite = modeData.postcard;
        roundCountText.text = modeData.roundCount.ToString();
    }

    public void FlipToSettings()
    {
        Flip(true);
    }

    public void FlipToImage()
    {
        Flip(false);
    }

    private void Flip(bool toSettings)
    {
        Sequence sequence = DOTween.Sequence();
        // The card turns edge-on over half the duration and back over the other half. The sides
        // swap as soon as Flip runs, not when the tween reaches edge-on.
        sequence.Append(transform.DOLocalRotate(new Vector3(0, 90, 0), flipDuration / 2));
        sequence.Append(transform.DOLocalRotate(Vector3.zero, flipDuration / 2));
        imageSide.SetActive(!toSettings);
        settingsSide.SetActive(toSettings);
    }

    public void LeftTrigger()
    {
        // Needs SetMode first, because it reads the stored mode.
        SetRoundCount(mode.roundCount - 1);
    }

    public void RightTrigger()
    {
        SetRoundCount(mode.roundCount + 1);
    }

    private void SetRoundCount(int roundCount)
    {
        // With the default range of 1 to 9: at 9, RightTrigger asks for 10 and the count stays at
        // 9.
        mode.roundCount = Mathf.Clamp(roundCount, minRoundCount, maxRoundCount);
        roundCountText.text = mode.roundCount.ToString();
    }

    public void Show()
    {
        // Restores the scale that Hide shrinks to zero.
        transform.localScale = Vector3.one;
        imageSide.SetActive(true);
        settingsSide.SetActive(false);
    }

    public void Hide()
    {
        transform.DOScale(Vector3.zero, flipDuration);
    }
}
