/*
 * Slides a player panel in and out horizontally with DOTween and carries a JoinScreenPlayer model
 * along with it. Initialize sets mirroring and the player; Reset parks the panel half its
 * background width to one side and records where its anchor then sits. Reveal tweens the panel to
 * local x 0 and the model toward the x of hiddenCopy's anchor. Hide tweens both back and calls
 * Reset when the panel arrives. Both need Camera.main, and both share revealTween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace DralaLio.UI
{
    public class ModeSelectionPlayerPanel : MonoBehaviour
    {

        public RectTransform playerAnchor;
        public Image background;
        public int playerId;
        public JoinScreenPlayer playerModel;
        public Tween revealTween;
        public float revealDuration;
        public bool isMirror = false;

        Vector3 hiddenPos;
        Vector3 hiddenPlayerAnchorPos;
        public ModeSelectionPlayerPanel hiddenCopy;


        // Start is called before the first frame update
        public void Start()
        {

        }

        public void Initialize(bool mirror, int playerId, JoinScreenPlayer playerModel)
        {
            isMirror = mirror;

            BaseSetup(mirror);

            this.playerId = playerId;
            this.playerModel = playerModel;
        }

        /// <summary>
        /// Hide reads hiddenPos and hiddenPlayerAnchorPos from here, so Reset must have run before
        /// the first Hide.
        /// </summary>
        public void Reset()
        {
            if(isMirror)
            {
                // Mirrored panels hide to the right: with a background width of 800, hiddenPos.x
                // is 400 here and -400 below.
                hiddenPos = new Vector3(background.rectTransform.sizeDelta.x / 2, transform.localPosition.y, transform.localPosition.z);
                transform.localPosition = hiddenPos;
                hiddenPlayerAnchorPos = playerAnchor.transform.position;
                return;
            }


            hiddenPos = new Vector3(-background.rectTransform.sizeDelta.x / 2, transform.localPosition.y, transform.localPosition.z);
            transform.localPosition = hiddenPos;
            hiddenPlayerAnchorPos = playerAnchor.transform.position; 
        }


        private void BaseSetup(bool mirror)
        {
            if(mirror)
            {
                // A negative x scale flips the panel and all its children horizontally.
                transform.localScale =  new Vector3(-1, 1, 1);
                return;
            }
            transform.localScale = new Vector3(1, 1, 1);
        }

        public void Reveal(Vector3 posToMovePlayer)
        {
            // revealTween is shared with Hide, so while either slide plays, further Reveal and
            // Hide calls are ignored; the model's own tween is not tracked.
            if(revealTween != null && revealTween.IsPlaying())
            {
                return;
            }

            // Going from world to screen and back to world through the main camera snaps the model
            // onto the anchor; z is then pushed 1 unit further along.
            Vector2 tempPos = RectTransformUtility.WorldToScreenPoint(Camera.main, playerAnchor.transform.position);
            // Only Reveal records lastPos; Hide leaves it unchanged.
            playerModel.lastPos = playerModel.transform.position;
            playerModel.transform.position = Camera.main.ScreenToWorldPoint(tempPos);
            playerModel.transform.position += new Vector3(0, 0, 1);

            playerModel.transform.localScale = Vector3.one * 0.7f;

            revealTween = transform.DOLocalMoveX(0, revealDuration);

            tempPos = RectTransformUtility.WorldToScreenPoint(Camera.main, hiddenCopy.playerAnchor.position);
            playerModel.transform.DOLocalMoveX(Camera.main.ScreenToWorldPoint(tempPos).x, revealDuration);

        }

        public void Hide()
        {
            if (revealTween != null && revealTween.IsPlaying())
            {
                return;
            }

            Vector2 tempPos = RectTransformUtility.WorldToScreenPoint(Camera.main, playerAnchor.transform.position);
            playerModel.transform.position = Camera.main.ScreenToWorldPoint(tempPos);
            playerModel.transform.position += new Vector3(0, 0, 1);

            playerModel.transform.localScale = Vector3.one * 0.7f;

            // Once the panel is back, Reset places it again and takes a fresh anchor position for
            // the next Hide.
            revealTween = transform.DOLocalMoveX(hiddenPos.x, revealDuration).OnComplete(Reset);

            // Pos model and copy with right offset
            tempPos = RectTransformUtility.WorldToScreenPoint(Camera.main, hiddenPlayerAnchorPos);
            playerModel.transform.DOLocalMoveX(Camera.main.ScreenToWorldPoint(tempPos).x, revealDuration);
        }
    }
}
