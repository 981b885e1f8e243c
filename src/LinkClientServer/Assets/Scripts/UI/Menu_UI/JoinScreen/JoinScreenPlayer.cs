/*
 * Drives one player's model on the join screen through three states: picking a color, customizing
 * body, arm and leg parts, and being ready. UpdateInput is the entry point when menu input
 * arrives. It routes left/right, up/down, ok and back to color cycling, part cycling, step changes
 * and ChangeState, which hides the old state's UI and shows the new one's. Color choices go
 * through the InputManagerHolder by player id and skin index, and ApplyPlayerDataToSkin pushes the
 * result to the background and the PlayerSkin. Part choices live in skinElementSelected and go to
 * the TextureBuilder. Initialize runs first, and input is ignored until a reveal tween has grown
 * the model to full scale.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using DralaLio;
using DralaLio.PlayerComponents;
using DralaLio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JoinScreenPlayer : MonoBehaviour
{    
    /// <summary>
    /// ok moves CHOOSING_COLOR to CUSTOMIZING_SKIN to READY, and back moves the other way; only
    /// ChangeState assigns currentState.
    /// </summary>
    public enum JoinScreenState
    {
        CHOOSING_COLOR,
        CUSTOMIZING_SKIN,
        READY
    }
    
    
    /// <summary>
    /// AdvanceCustomizationStep treats skinCustomizationSteps-1 as the last step, so this has to
    /// agree with the size of skinElementSelected and the three cases in
    /// MaxSkinElementIndexforPart.
    /// </summary>
    public int skinCustomizationSteps = 3;
    /// <summary>
    /// Selected option per step: slot 0 body, 1 arms, 2 legs, in the order UpdateSkin passes them
    /// to the TextureBuilder.
    /// </summary>
    public int[] skinElementSelected = new int[3];
    public UIMenuArrow[] skinArrows = new UIMenuArrow[6];
    public Sequence[] skinChangeArrowTween = new Sequence[3];
    
    
    /// <summary>
    /// CHOOSING_COLOR is the enum's zero value, so a new panel starts there unless the inspector
    /// sets otherwise.
    /// </summary>
    public JoinScreenState currentState;
    /// <summary>
    /// Index into skinElementSelected of the part being edited. It is reset to 0 when leaving color
    /// choice and to the last step when leaving READY.
    /// </summary>
    public int currentSkinCustomizationStep;
    
    /// <summary>
    /// Passed to every InputManagerHolder lookup and to RemovePlayer on back; set by Initialize and
    /// UpdateSkinAfterGSConnected.
    /// </summary>
    private int playerId;
    /// <summary>
    /// Color/skin index within the holder's list, exposed as SkinId.
    /// </summary>
    private int skinIndex;
    public Vector3 lastPos;
    
    public Animator animator;
    public OfflinePlayer offlinePlayer;
    public PlayerJoinScreenBackground playerJoinScreenBackground;

    InputManagerHolder _managerHolder;
    public InputManagerHolder ManagerHolder
    {
        // Looks the holder up lazily on first access and caches it; if no instance is found, the
        // lookup is tried again on the next access.
        get
        {
            if (_managerHolder == null)
            {
                _managerHolder = SingletonMB<InputManagerHolder>.Instance;
            }
            return _managerHolder;
        }
    }

    public int SkinId => skinIndex;
    
    public Image nameTagBG;
    PlayerSkin playerSkin;
    public UIMenuArrow leftArrow;
    public UIMenuArrow rightArrow;
    
    public Image readyCheckMark;

    public Sequence moveTween;
    public Sequence revealTween;
    public Sequence validationTween;
    public Sequence colorChangeArrowTween;
    
    public GameObject modelHolder;
    
    [SerializeField] private float spinDuration = 1.2f;
    [SerializeField] private Ease ease = Ease.InOutQuad;

    public bool ready;
    public int sidePunchVibration;
    public float sidePunchScale;
    public float sidePunchDuration;
    public Tween sidePunchTween;

    public TextureBuilder textureBuilder;
    public PlayerSetupData playerData;

    public EventReference swapColor;
    public EventReference switchItem;
    public EventReference setReady;
    
    public void Awake()
    {
        // Cached in Awake so it exists before Initialize's deferred steps and
        // ApplyPlayerDataToSkin use it.
        playerSkin = GetComponent<PlayerSkin>();
    }

    public void Initialize(int playerId)
    {
        this.playerId = playerId;
        textureBuilder = GetComponent<TextureBuilder>();
        
        // Initial data comes from the player id. ModelHolderJoinScreen reads this value right
        // after Initialize, before the deferred SetDefaultSkin replaces it with the first
        // available skin.
        playerData = ManagerHolder.GetSkinFromIndex(playerId);
        StartCoroutine(FinishInitializationNextFrame());
        // Hidden at zero scale until StartTweenReveal grows it; UpdateInput stays inert meanwhile
        // because it needs an x scale of at least 1.
        transform.localScale = Vector3.zero;
    }
    
    private IEnumerator FinishInitializationNextFrame()
    {
        // Defers the default skin choice and texture setup to the end of the frame; the texture
        // builder is then initialized with the data SetDefaultSkin just applied.
        yield return new WaitForEndOfFrame();
        SetDefaultSkin();
        textureBuilder.Initialize(playerSkin.bodyRenderer, playerData);
    }

    /// <summary>
    /// Reuses the reveal with withoutResize set, so the model jumps and spins at its current scale.
    /// </summary>
    [ContextMenu("Jump")]
    public void TriggerJumpAnimation(float duration = 0.2f)
    {
        StartTweenReveal(0.2f, true);
    }
    public void StartTweenReveal(float duration, bool withoutResize = false)
    {
        // A reveal still playing is killed so two rotations don't stack; a finished one is simply
        // replaced below.
        if (revealTween != null && revealTween.IsPlaying())
        {
            revealTween.Kill();
            revealTween = null;
        }
        if (!withoutResize)
        {
            transform.localScale = Vector3.zero;
        }
        
        animator.SetTrigger("Jump");
        
        // The scale-up (OutBack, which can briefly overshoot 1) and a 360 degree world-Y turn
        // start together, and the turn runs 0.35 s longer. For example, duration 0.5 gives a 0.5 s
        // grow and a 0.85 s spin.
        var seq = DOTween.Sequence();
        if (!withoutResize)
        {
            seq.Append(transform.DOScale(Vector3.one, duration).SetEase(Ease.OutBack));
        }
        seq.Insert(0, modelHolder.transform.DORotate(new Vector3(0, 360, 0), duration + 0.35f, RotateMode.WorldAxisAdd));
        // Storing the sequence is what lets UpdateInput start accepting input once scale reaches
        // 1.
        revealTween = seq;
    }

    
    private Tween modelSpin;
    public void SpinAround(int direction = +1)
    {
        // Killing a running spin and snapping local rotation to identity stops a new relative 360
        // from starting at a partial angle, so the model ends facing its rest direction.
        if (modelSpin!=null && modelSpin.IsPlaying())
        {
            modelSpin.Kill();
            modelHolder.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        // Relative local turn of 360*direction degrees about Y over spinDuration; -1 spins the
        // other way.
        modelSpin = modelHolder.transform.DOLocalRotate(Vector3.up * 360 * direction, spinDuration, RotateMode.Fast).SetEase(ease).SetRelative();
    }
    
    public void ShowReadyText()
    {
        // Picks the text variant by whether the offline player is a bot, before the text is shown.
        playerJoinScreenBackground.SetReadPlayerText(offlinePlayer.isBot);
        playerJoinScreenBackground.ShowReadyText();
    }

    public void HideReadyText()
    {
        playerJoinScreenBackground.HideReadyText();
    }

    public void StartTweenMove(Vector3 newPos, float duration)
    {
        if (moveTween != null && moveTween.IsPlaying())
        {
            moveTween.Kill();
        }
        // Snaps to the background's player anchor, projected through the main camera and shifted 1
        // unit along z, then tweens from there to newPos. A running move is killed first so it
        // doesn't fight the snap.
        var screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, playerJoinScreenBackground.playerAnchor.transform.position);
        gameObject.transform.position = Camera.main.ScreenToWorldPoint(screenPos) + new Vector3(0, 0, 1);
        var seq = DOTween.Sequence();
        seq.Append(transform.DOMove(newPos, duration));
        moveTween = seq;
    }

    public PlayerSetupData SetDefaultSkin()
    {
        // Asks the holder for the first skin index free for this player, then applies it like any
        // color change.
        skinIndex = ManagerHolder.GetFirstAvailableSkinIndex(playerId);
        return ApplyPlayerDataToSkin();
    }

    public void UpdateInput(IPlayerInputMenu input)
    {
        var manager = MainMenuUI.Instance;
        if (manager.ignoreInput)
        {
            return;
        }
        // Input is taken only once a reveal has been started and the model has reached full x
        // scale.
        if (revealTween!=null && transform.localScale.x >=1)
        {
            // Left and right are exclusive in one call, as are down/up and ok/back. The three
            // groups are checked independently, so right and ok in the same frame both act.
            if (input.GetLeftTrigger())
            {
                switch (currentState)
                {
                    case JoinScreenState.CHOOSING_COLOR:
                        PlaySound(swapColor.Guid);
                        SelectPreviousColor();
                        break;
                    case JoinScreenState.CUSTOMIZING_SKIN:
                        PlaySound(switchItem.Guid);
                        // In customization, left steps back without leaving the state, so at step
                        // 0 it only plays the sound.
                        MovebackCustomizationStep(false);
                        break;
                    default:
                        break;
                }
            }
            else if (input.GetRightTrigger())
            {
                switch (currentState)
                {
                    case JoinScreenState.CHOOSING_COLOR:
                        PlaySound(swapColor.Guid);
                        SelectNextColor();
                        break;
                    case JoinScreenState.CUSTOMIZING_SKIN:
                        // No sound here, because AdvanceCustomizationStep plays one only when it
                        // moves; at the last step with changeState false nothing happens.
                        AdvanceCustomizationStep(false);
                        break;
                    default:
                        break;
                }
            }

            if (input.GetDownTrigger())
            {
                if (currentState == JoinScreenState.CUSTOMIZING_SKIN)
                {
                    PlaySound(switchItem.Guid);
                    // Down cycles to the next option for the current part, up to the previous one.
                    SelectNextSkinPart();
                }
            }
            else if (input.GetUpTrigger())
            {
                if (currentState == JoinScreenState.CUSTOMIZING_SKIN)
                {
                    PlaySound(switchItem.Guid);
                    SelectPreviousSkinPart();
                }
            }

            if (input.GetOkTrigger())
            {
                switch (currentState)
                {
                    case JoinScreenState.CHOOSING_COLOR:
                        PlaySound(switchItem.Guid);
                        ChangeState(JoinScreenState.CUSTOMIZING_SKIN);
                        break;
                    case JoinScreenState.CUSTOMIZING_SKIN:
                        // On the last step, ok turns into READY; on earlier steps it moves to the
                        // next part.
                        AdvanceCustomizationStep();
                        break;
                    case JoinScreenState.READY:
                        break;
                    default:
                        break;
                }
            }
            else if (input.GetBackTrigger())
            {
                switch (currentState)
                {
                    case JoinScreenState.CHOOSING_COLOR:
                        // Back while choosing color removes this player from whichever manager
                        // exists, preferring JoiningScreen.
                        if (JoiningScreen.Instance != null)
                        {
                            JoiningScreen.Instance.RemovePlayer(playerId);
                        }
                        else
                        {
                            PlayerSelection.Instance.RemovePlayer(playerId);
                        }
                        break;
                    case JoinScreenState.CUSTOMIZING_SKIN:
                        PlaySound(switchItem.Guid);
                        MovebackCustomizationStep();
                        break;
                    case JoinScreenState.READY:
                        PlaySound(switchItem.Guid);
                        // Back from READY returns to customization at the last step, which
                        // ChangeState sets on leaving READY.
                        ChangeState(JoinScreenState.CUSTOMIZING_SKIN);
                        break;
                    default:
                        break;
                }
            }
        }

    }

    public void Unready()
    {
        // Only a ready player is sent back; other states are left alone.
        if (currentState == JoinScreenState.READY)
        {
            ChangeState(JoinScreenState.CUSTOMIZING_SKIN);
        }
    }

    private void ShowColorArrows(float duration)
    {
        // Kills a running arrow tween so show and hide don't fight. Both arrows then scale
        // together, and only the right one uses OutBack.
        if (colorChangeArrowTween!=null)
        {
            if (colorChangeArrowTween.IsPlaying())
            {
                colorChangeArrowTween.Kill();
            }
        }
        var seq = DOTween.Sequence();
        seq.Append(leftArrow.transform.DOScale(Vector3.one, duration));
        seq.Insert(0, rightArrow.transform.DOScale(Vector3.one, duration).SetEase(Ease.OutBack));
        colorChangeArrowTween = seq;
    }

    private void HideColorArrow(float duration)
    {
        if (colorChangeArrowTween!=null)
        {
            if (colorChangeArrowTween.IsPlaying())
            {
                colorChangeArrowTween.Kill();
            }
        }
        var seq = DOTween.Sequence();
        seq.Append(leftArrow.transform.DOScale(Vector3.zero, duration));
        seq.Insert(0, rightArrow.transform.DOScale(Vector3.zero, duration).SetEase(Ease.OutBack));
        colorChangeArrowTween = seq;
    }

    private int MaxSkinElementIndexforPart(int idx)
    {
        // Returns the last valid option index for the step in currentSkinCustomizationStep, which
        // callers also pass in. That is the Body, Arms or Legs count minus one, and 0 for any
        // other step.
        var maxIndex = 0;
        switch (currentSkinCustomizationStep)
        {
            case 0:
                maxIndex = textureBuilder.partsLibrary.Body.Count - 1;
                break;
            case 1:
                maxIndex = textureBuilder.partsLibrary.Arms.Count - 1;
                break;
            case 2:
                maxIndex = textureBuilder.partsLibrary.Legs.Count - 1;
                break;
        }

        return maxIndex;
    }

    private void SelectNextSkinPart()
    {
        playerJoinScreenBackground.PulseDownArrow();
        var currentElement = skinElementSelected[currentSkinCustomizationStep];
        var maxIndex = MaxSkinElementIndexforPart(currentSkinCustomizationStep);
        // Wraps forward: with 4 body options (maxIndex 3), 3 becomes 0.
        currentElement++;
        if (currentElement > maxIndex)
        {
            currentElement = 0;
        }
        skinElementSelected[currentSkinCustomizationStep] = currentElement;
        UpdateSkin();
        // Body changes also spin the model.
        if (currentSkinCustomizationStep ==0)
        {
            SpinAround(+1);
        }
    }
    
    private void SelectPreviousSkinPart()
    {
        playerJoinScreenBackground.PulseUpArrow();
        var currentElement = skinElementSelected[currentSkinCustomizationStep];
        var maxIndex = MaxSkinElementIndexforPart(currentSkinCustomizationStep);
        // Wraps backward: 0 becomes maxIndex, for example 3 with 4 options.
        currentElement--;
        if (currentElement < 0)
        {
            currentElement = maxIndex;
        }
        skinElementSelected[currentSkinCustomizationStep] = currentElement;
        if (currentSkinCustomizationStep ==0)
        {
            SpinAround(+1);
        }
        UpdateSkin();
    }

    private void UpdateSkin()
    {
        // Rebuilds the texture from all three selections each time, not just the one that changed.
        textureBuilder.SetPartsReferences(skinElementSelected[0], skinElementSelected[1], skinElementSelected[2]);
        textureBuilder.ApplyTextureToRenderer();
    }

    private void MovebackCustomizationStep(bool changeState = true)
    {
        // Step 0 is the floor: with changeState set it returns to color choice, otherwise nothing
        // happens.
        if (currentSkinCustomizationStep == 0)
        {
            if (changeState)
            {
                ChangeState(JoinScreenState.CHOOSING_COLOR);
            }
        }
        else
        {
            currentSkinCustomizationStep--;
            playerJoinScreenBackground.SelectPart(currentSkinCustomizationStep);
        }
    }
    
    private void AdvanceCustomizationStep(bool changeState = true)
    {
        // The last step is the ceiling: with changeState set it becomes READY. Earlier steps
        // advance and highlight the next part on the background.
        if (currentSkinCustomizationStep == skinCustomizationSteps-1)
        {
            if (changeState)
            {
                ChangeState(JoinScreenState.READY);
            }
        }
        else
        {
            PlaySound(switchItem.Guid);
            currentSkinCustomizationStep++;
            playerJoinScreenBackground.SelectPart(currentSkinCustomizationStep);
        }
    }

    private void ChangeState(JoinScreenState newState, bool force = false)
    {
        // Same-state requests are ignored unless forced, so the show/hide calls below don't run
        // twice for one state.
        if (newState == currentState && !force)
        {
            return;
        }
        
        // Leaving a state tears down its UI and decides where customization resumes: startIndex 0
        // from color choice, 2 from READY. It only matters when the new state is CUSTOMIZING_SKIN.
        int startIndex = 0;
        switch (currentState)
        {
            case JoinScreenState.CHOOSING_COLOR:
                HideColorArrow(0.25f);
                startIndex = 0;
                currentSkinCustomizationStep = 0;
                break;
            case JoinScreenState.CUSTOMIZING_SKIN:
                playerJoinScreenBackground.HideSkinCustomizationPanel();
                break;
            case JoinScreenState.READY:
                startIndex = 2;
                currentSkinCustomizationStep = skinCustomizationSteps - 1;
                // Leaving READY clears the offline player's flag and refreshes the hold-to-start
                // prompt, mirroring the READY branch below.
                offlinePlayer.SetReady(false);
                HideReadyText();
                PlayerSelection.Instance.UpdateHoldToStart();
                break;
        }
        switch (newState)
        {
            case JoinScreenState.CHOOSING_COLOR:
                ShowColorArrows(0.25f);
                break;
            case JoinScreenState.CUSTOMIZING_SKIN:
                playerJoinScreenBackground.ShowSkinCustomizationPanel(startIndex);
                break;
            case JoinScreenState.READY:
                PlaySound(setReady.Guid);
                offlinePlayer.SetReady(true);
                ShowReadyText();
                PlayerSelection.Instance.UpdateHoldToStart();
                break;
        }

        // Assigned last so the exit switch above still sees the old state.
        currentState = newState;
    }

    public void UpdatePlayerBg(PlayerSetupData data, bool rightTrigger)
    {
        // rightTrigger picks the direction of the background's color transition;
        // SelectPreviousColor passes false.
        playerJoinScreenBackground.ChangeColor(data.colorPalette.joinscreenBGColor, rightTrigger);
    }
    
    public Tween SidePunch(int punchMultiplier)
    {
        // While a punch is playing, the stored tween is returned instead of starting another.
        // Otherwise it punches along x by sidePunchScale times punchMultiplier; for example, 0.2
        // with -1 pushes 0.2 toward negative x.
        if (sidePunchTween != null && sidePunchTween.IsPlaying())
        {
            return sidePunchTween;
        }
        return transform.DOPunchPosition(new Vector3(sidePunchScale, 0, 0) * punchMultiplier, sidePunchDuration, sidePunchVibration);
    }

    public void SelectNextColor()
    {
        rightArrow.Animate();
        // The holder picks the next index for this player from the current one, and the skin is
        // then reapplied.
        skinIndex = ManagerHolder.GetNextSkinFromIndex(playerId, skinIndex);
        ApplyPlayerDataToSkin();
    }
    
    
    public void SelectPreviousColor()
    {
        leftArrow.Animate();
        skinIndex = ManagerHolder.GetPreviousSkinFromIndex(playerId, skinIndex);
        ApplyPlayerDataToSkin(false);
    }

    public PlayerSetupData ApplyPlayerDataToSkin(bool rightTrigger = true)
    {
        // The holder returns the data for this player and skin index, which becomes playerData.
        playerData = ManagerHolder.TransferSkin(playerId, skinIndex);
        if (playerData.colorPalette != null && playerJoinScreenBackground !=null)
        {
            UpdatePlayerBg(playerData, rightTrigger);   
        }
        // An active object applies the skin after a delay in a coroutine. An inactive one can't
        // run coroutines, so it applies at once.
        if (gameObject.activeSelf)
        {
            StartCoroutine(ApplySkinBis(playerData.texture));
        }
        else
        {
            playerSkin.UpdateSkinWithGivenData(playerData);
        }

        return playerData;
    }
    
    IEnumerator ApplySkinBis(Texture texture)
    {
        if (playerJoinScreenBackground != null)
        {
            // Waits a third of the background's color change before swapping the skin; without a
            // background there is no wait.
            yield return new WaitForSeconds(playerJoinScreenBackground.colorChangeDuration/3);
        }
        // Uses the playerData field as it is when the wait ends, so a newer color chosen during
        // the wait wins.
        playerSkin.UpdateSkinWithGivenData(playerData);
    }

    public void ShowArrows(bool active)
    {
        // Logs and returns when no background is assigned.
        if (playerJoinScreenBackground == null)
        {
            Debug.Log("background not set");
            return;
        }
        playerJoinScreenBackground.ArrowsSetActive(active);
    }

    public void SetSkin(int skinId)
    {
        skinIndex = skinId;
        ApplyPlayerDataToSkin();
    }
    
    public void UpdateSkinAfterGSConnected(int newSkinId, int newPlayerId)
    {
        // Only replaces the stored ids and reapplies nothing, so the shown skin changes at the
        // next SetSkin or color change.
        skinIndex = newSkinId;
        playerId = newPlayerId;
    }

    public int GetPlayerId()
    {
        return playerId;
    }

    void PlaySound(FMOD.GUID soundGUID)
    {
        SingletonMB<SoundManagerDralaLio>.Instance.soundPlayer.PlaySound(soundGUID, false);
    }
}
