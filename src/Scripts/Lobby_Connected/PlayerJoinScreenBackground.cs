/*
 * Drives the animated background panel for one player's slot on the lobby join screen, using
 * DOTween for every motion. Awake gives the background its own shader material, and colour changes
 * are layered on top of it. ChangeColor spawns a child copy of a prefab that sweeps across
 * sideways, and OnChangeColorComplete then copies that colour onto the base and retires the copy
 * in first-in, first-out order. Other methods slide and fade the skin customization panel, move
 * its cursor between part icons, and pop the ready label and the side arrows in and out. Each kind
 * of motion keeps its own Sequence field, so a new call can kill the one that is still running.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    /// <summary>
    /// Every tween method returns at once, and the motion then runs on DOTween's update. Methods
    /// that store their sequence in a field kill the previous one only while it is playing.
    /// </summary>
    public class PlayerJoinScreenBackground : MonoBehaviour
    {
        public Texture hibiscus;
        public int playerId;
        public Material material;
        public Color placeholderColor;

        public Sequence sizeTween;
        public Sequence revealTween;

        public Image bg;
        public CanvasRenderer canvasRenderer;
        public RectTransform playerAnchor;
        public PlayerJoinScreenBackground colorBackgroundPrefab;
        public GameObject paramHolder;
        public GameObject botsInstruction;
        public UIMenuArrow rightArrow;
        public UIMenuArrow leftArrow;
        public Sequence arrowTween;

        public Image readyValidation;

        public CanvasGroup skinCustomizationPanel;
        public Image[] skinCustomizationIcons;

        public float colorChangeDuration;

        /// <summary>
        /// A queue of colour overlays whose sweep has not yet been applied to the base. ChangeColor
        /// adds to the end and OnChangeColorComplete removes from the front.
        /// </summary>
        public List<PlayerJoinScreenBackground> currentBackGroundChange;

        public float customizationPanelTweenDistance;
        public float customizationPanelTweenDuration;
        /// <summary>
        /// This is the panel's resting anchored position, recorded in Awake. The show animation
        /// starts the panel this far above it and slides it back down.
        /// </summary>
        Vector2 customizationPanelTargetPos;
        RectTransform skinCustoRectTrans;
        public Transform cursorHolder;
        public Transform cursorBG;
        public Image downArrow;
        public Image upArrow;
        public float iconSmallSize = .5f;

        public Localize botLocalisation;
        public Transform readyTextHolder;
        public TextMeshProUGUI readyText;
        public float readySize = .75f;

        public float borderPunchStrength = 10;
        private Sequence customizationPanelSeq;
        private Tween downPulse;
        private Tween upPulse;

        /// <summary>
        /// Looks up the CanvasRenderer on bg the first time it is asked for and caches it for later
        /// calls.
        /// </summary>
        public CanvasRenderer GetCanvasRenderer()
        {
            if(canvasRenderer == null)
            {
                canvasRenderer = bg.GetComponent<CanvasRenderer>();
            }

            return canvasRenderer;
        }

        /// <summary>
        /// Each instance builds its own material from the shader, so setting _ColorPlayer1 here
        /// changes only this background. Overlays spawned by ChangeColor go through the same Awake
        /// and get separate materials too.
        /// </summary>
        public void Awake()
        {
            Material m = new Material(Shader.Find("JoinScreenShader"));
            m.SetTexture("_Pattern", hibiscus);
            bg.material = m;
            bg.material.SetColor("_ColorPlayer1", placeholderColor);

            if (skinCustomizationPanel != null)
            {
                skinCustoRectTrans = skinCustomizationPanel.transform as RectTransform;
                customizationPanelTargetPos = skinCustoRectTrans.anchoredPosition;
            }

            if (readyText != null)
            {
                // Scaling the ready label to zero hides it until ShowReadyText grows it. Note that
                // it checks readyText but scales readyTextHolder.
                readyTextHolder.transform.localScale = Vector3.zero;
            }
        }

        /// <summary>
        /// selectedPart must be a valid index into skinCustomizationIcons. The chosen icon is set
        /// to full size, the others shrink to iconSmallSize, and the cursor jumps straight to the
        /// chosen icon with no tween.
        /// </summary>
        public void ShowSkinCustomizationPanel(int selectedPart)
        {
            for (int i = 0; i < skinCustomizationIcons.Length; i++)
            {
                if (i == selectedPart)
                {
                    skinCustomizationIcons[i].transform.localScale = Vector3.one;
                }
                else
                {
                    skinCustomizationIcons[i].transform.localScale = Vector3.one * iconSmallSize;
                }
            }
            cursorHolder.localPosition = skinCustomizationIcons[selectedPart].transform.localPosition;

            if (customizationPanelSeq != null && customizationPanelSeq.IsPlaying())
            {
                customizationPanelSeq.Kill();
            }

            // The panel jumps up by customizationPanelTweenDistance. The relative move of minus
            // that distance then brings it back to the stored rest position while it fades in.
            skinCustoRectTrans.anchoredPosition = customizationPanelTargetPos + Vector2.up * customizationPanelTweenDistance;
            customizationPanelSeq = DOTween.Sequence();
            customizationPanelSeq.Append(skinCustoRectTrans.DOLocalMoveY(-customizationPanelTweenDistance, customizationPanelTweenDuration).SetRelative(true));
            customizationPanelSeq.Insert(0, skinCustomizationPanel.DOFade(1, customizationPanelTweenDuration));
        }

        public void PulseDownArrow()
        {
            // Resetting the scale before the punch stops repeated quick presses from adding their
            // offsets together. The punch itself swells the arrow by 0.4 for 0.3 s with no
            // vibration.
            downArrow.transform.localScale = Vector3.one;
            if (downPulse != null && downPulse.IsPlaying())
            {
                downPulse.Kill();
            }
            downPulse = downArrow.transform.DOPunchScale(Vector3.one * .4f, .3f, 0, 0);

            // The cursor border is put back at zero first because its punch is relative. Without
            // the reset, an interrupted punch would leave a drift that builds up.
            cursorBG.localPosition = Vector3.zero;
            cursorBG.DOPunchPosition(Vector3.up * borderPunchStrength, .15f, 3, .2f).SetRelative();
        }

        public void PulseUpArrow()
        {
            upArrow.transform.localScale = Vector3.one;
            if (upPulse != null && upPulse.IsPlaying())
            {
                upPulse.Kill();
            }
            upPulse = upArrow.transform.DOPunchScale(Vector3.one * .4f, .3f, 0, 0);

            cursorBG.localPosition = Vector3.zero;
            // This mirrors PulseDownArrow, except the border punch goes downward.
            cursorBG.DOPunchPosition(-Vector3.up * borderPunchStrength, .15f, 3, .2f).SetRelative();
        }

        /// <summary>
        /// Sets the localisation term on botLocalisation, the label that holds the ready text.
        /// </summary>
        public void SetReadPlayerText(bool isBot = false)
        {
            if (isBot)
            {
                botLocalisation.SetTerm("ready_bot");
                return;
            }

            botLocalisation.SetTerm("ready");
        }

        public void ShowReadyText()
        {
            readyTextHolder.transform.localScale = Vector3.zero;
            // Gives the label a random tilt between -20 and 20 degrees, so that each reveal looks
            // slightly different.
            readyTextHolder.transform.localRotation = Quaternion.Euler(new Vector3(0,0, Random.Range(-20f,20f)));
            Sequence s = DOTween.Sequence();
            // OutBack makes the label overshoot readySize briefly before it settles. The sequence
            // is not stored, so hiding the label does not cancel it.
            s.Append(readyTextHolder.transform.DOScale(Vector3.one * readySize, .3f).SetEase(Ease.OutBack));
        }

        public void HideReadyText()
        {
            readyTextHolder.transform.DOScale(0, .3f);
        }

        /// <summary>
        /// Indices at or past the icon count are ignored. The cursor then glides to the icon over
        /// customizationPanelTweenDuration while the other icons resize alongside it.
        /// </summary>
        public void SelectPart(int part)
        {
            if(part >= skinCustomizationIcons.Length)
            {
                return;
            }

            Sequence seq = DOTween.Sequence();
            seq.Append(cursorHolder.DOLocalMove(skinCustomizationIcons[part].transform.localPosition, customizationPanelTweenDuration));
            // The border shrinks during the first third and grows back over the second half. With
            // a duration of 0.6 it shrinks from 0 to 0.2 s, stays hidden until 0.3 s, then grows
            // back until 0.6 s.
            seq.Insert(0, cursorBG.DOScale(Vector3.zero, customizationPanelTweenDuration / 3));
            seq.Insert(customizationPanelTweenDuration / 2, cursorBG.DOScale(Vector3.one, customizationPanelTweenDuration / 2));
            for (int i = 0; i < skinCustomizationIcons.Length; i++)
            {
                if (i == part)
                {
                    seq.Insert(0, skinCustomizationIcons[i].transform.DOScale(Vector3.one, customizationPanelTweenDuration));
                }
                else
                {
                    seq.Insert(0, skinCustomizationIcons[i].transform.DOScale(Vector3.one * iconSmallSize, customizationPanelTweenDuration));
                }
            }
        }

        /// <summary>
        /// The panel slides up by the same distance while it fades to transparent. The move is
        /// relative to wherever the panel is, so if a show animation is cut short, the panel ends
        /// that far above its interrupted spot.
        /// </summary>
        public void HideSkinCustomizationPanel()
        {
            if (customizationPanelSeq != null && customizationPanelSeq.IsPlaying())
            {
                customizationPanelSeq.Kill();
            }

            customizationPanelSeq = DOTween.Sequence();
            customizationPanelSeq.Append(skinCustoRectTrans.DOLocalMoveY(customizationPanelTweenDistance, customizationPanelTweenDuration).SetRelative(true));
            customizationPanelSeq.Insert(0, skinCustomizationPanel.DOFade(0, customizationPanelTweenDuration));
        }

        /// <summary>
        /// When noBgResize is true, an empty sequence is stored. sizeTween still ends up holding a
        /// fresh sequence in that case.
        /// </summary>
        public void StartTweenSize(Vector3 newPos, float newWidth, float duration, bool noBgResize = false)
        {
            if (sizeTween != null && sizeTween.IsPlaying())
            {
                sizeTween.Kill();
            }
            var rect = GetComponent<RectTransform>();
            Sequence sequence = DOTween.Sequence();
            if (!noBgResize)
            {
                // Only the width is animated, and the current height is kept.
                sequence.Append(rect.DOSizeDelta(new Vector2(newWidth, rect.sizeDelta.y), duration));
                sequence.Insert(0, rect.DOAnchorPos3D(newPos, duration));
            }
            sizeTween = sequence;
        }

        public Sequence StartTweenReveal(Vector3 newPos, float newWidth, float duration)
        {
            if (sizeTween != null && sizeTween.IsPlaying())
            {
                sizeTween.Kill();
            }
            var rect = GetComponent<RectTransform>();
            // The width is applied at once, and the panel is placed one height above its target so
            // it slides down into view. For example, with a height of 200 and a target of (0,0),
            // it starts at (0,200).
            rect.sizeDelta = new Vector2(newWidth, rect.sizeDelta.y);
            rect.anchoredPosition = newPos + new Vector3(0,rect.sizeDelta.y,0);
            Sequence sequence = DOTween.Sequence();
            sequence.Append(rect.DOAnchorPos3D(newPos, duration));
            sizeTween = sequence;
            return sizeTween;
        }

        /// <summary>
        /// Slides the panel up by its own height. The result is not stored in sizeTween, so the
        /// other size methods never kill it.
        /// </summary>
        public Sequence StartTweenRemove(float duration)
        {
            var rect = GetComponent<RectTransform>();
            Sequence sequence = DOTween.Sequence();
            sequence.Append(rect.DOAnchorPos3D(rect.anchoredPosition3D + new Vector3(0f, rect.sizeDelta.y, 0f), duration));
            return sequence;
        }

        public Sequence StartTweenRevealSideWay(Vector3 newPos, float newWidth, float duration, bool rightTrigger)
        {
            if (sizeTween != null && sizeTween.IsPlaying())
            {
                sizeTween.Kill();
            }
            var rect = GetComponent<RectTransform>();
            // The panel starts with zero width and grows to newWidth.
            rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
            rect.anchoredPosition = newPos;
            if (!rightTrigger)
            {
                // For a left trigger, the pivot moves to the right edge and the position shifts by
                // newWidth. The right edge then stays at newPos.x plus newWidth and the panel
                // grows leftward. For a right trigger, the existing pivot decides the direction of
                // growth.
                rect.anchoredPosition = newPos + new Vector3(newWidth,0,0);
                rect.pivot = new Vector2(1, 1);
            }
            Sequence sequence = DOTween.Sequence();
            sequence.Append(rect.DOSizeDelta(new Vector2(newWidth, rect.sizeDelta.y), duration));
            sizeTween = sequence;
            return sizeTween;
        }

        public Sequence StartTweenParamReveal(float duration)
        {
            if (revealTween != null && revealTween.IsPlaying())
            {
                revealTween.Kill();
            }
            // The parameter block pops from zero scale up to full size.
            paramHolder.transform.localScale = Vector3.zero;
            Sequence sequence = DOTween.Sequence();
            sequence.Append(paramHolder.transform.DOScale(Vector3.one, duration));
            revealTween = sequence;
            return revealTween;
        }

        public void ChangeColor(Color color, bool rightTrigger)
        {
            var rect = GetComponent<RectTransform>();
            // Placing the overlay first among the children draws it behind the other children, and
            // moving paramHolder to last keeps the controls drawn on top of it.
            PlayerJoinScreenBackground changeBG = Instantiate(colorBackgroundPrefab, transform);
            changeBG.transform.SetAsFirstSibling();
            paramHolder.transform.SetAsLastSibling();
            changeBG.bg.color = color;
            changeBG.bg.material.SetColor("_ColorPlayer1", color);
            // The ready label takes the new colour at once, while the background only changes once
            // the sweep finishes.
            readyText.color = color;
            // The sweep covers the full current width of this panel, starting from its local
            // origin.
            changeBG.StartTweenRevealSideWay(Vector3.zero, rect.sizeDelta.x, colorChangeDuration, rightTrigger).OnComplete(OnChangeColorComplete);
            currentBackGroundChange.Add(changeBG);
        }

        /// <summary>
        /// Applies the oldest pending overlay's colour to both the Image tint and the material,
        /// then hides that overlay. This relies on overlays finishing in the order they were added,
        /// which holds while they share colorChangeDuration. When the queue is empty, nothing
        /// happens.
        /// </summary>
        public void OnChangeColorComplete()
        {
            if (currentBackGroundChange.Count >= 1)
            {
                bg.color = currentBackGroundChange[0].bg.color;
                bg.material.SetColor("_ColorPlayer1", currentBackGroundChange[0].bg.color);
                currentBackGroundChange[0].gameObject.SetActive(false);
                currentBackGroundChange.RemoveAt(0);
            }
        }
        public void ArrowsSetActive(bool active = false)
        {
            leftArrow.gameObject.SetActive(active);
            rightArrow.gameObject.SetActive(active);
        }
        /// <summary>
        /// Used as the completion callback of the hide tween. Calling ArrowsSetActive with its
        /// default argument deactivates both arrows.
        /// </summary>
        void DisableArrow()
        {
            ArrowsSetActive();
        }
        public Sequence StartShowArrowTween()
        {
            if (arrowTween != null && arrowTween.IsPlaying())
            {
                arrowTween.Kill();
            }
            // Both arrows start at zero scale and are activated before the elastic pop. Because of
            // this, the show works even when a hide was killed before DisableArrow ran.
            rightArrow.transform.localScale = Vector3.zero;
            leftArrow.transform.localScale = Vector3.zero;
            ArrowsSetActive(true);
            Sequence sequence = DOTween.Sequence();
            sequence.Append(rightArrow.transform.DOScale(Vector3.one, .3f).SetEase(Ease.OutElastic));
            sequence.Insert(0, leftArrow.transform.DOScale(Vector3.one, .3f).SetEase(Ease.OutElastic));
            arrowTween = sequence;
            return arrowTween;
        }
        public Sequence StartHideArrowTween()
        {
            if (arrowTween != null && arrowTween.IsPlaying())
            {
                arrowTween.Kill();
            }
            rightArrow.transform.localScale = Vector3.one;
            leftArrow.transform.localScale = Vector3.one;
            Sequence sequence = DOTween.Sequence();
            sequence.Append(rightArrow.transform.DOScale(Vector3.zero, .3f));
            sequence.Insert(0, leftArrow.transform.DOScale(Vector3.zero, .3f));
            // DisableArrow runs only if this sequence completes. If a later show kills it, the
            // arrows stay active.
            sequence.OnComplete(DisableArrow);
            arrowTween = sequence;
            return arrowTween;
        }
    }
}
