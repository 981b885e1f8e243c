/*
 * Lets menu input step a room's player count between two and four, animating the pressed arrow on
 * every press but changing and redrawing the count only inside that range; UIRoomsManager reads
 * PlayersCount when it asks to create a room.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Holds the player count setting for new rooms and provides a UI for it.
/// </summary>
public class UIRoomCreation : MonoBehaviour
{
    public byte PlayersCount=4;

    const byte MinPlayersCount = 2;
    const byte MaxPlayersCount = 4;

    [SerializeField]
    TMP_Text roomPlayerCountText;

    [SerializeField]
    private UIMenuArrow leftArrow;
    [SerializeField]
    private UIMenuArrow rightArrow;

    MenuInputManager input;
    void Start()
    {
        input = MenuInputManager.Instance;
    }

    void Update()
    {
        if (input.GetRightTriggred())
        {
            rightArrow.Animate();
            // The bound check means that at 4 a right press only animates the arrow, so the value
            // never leaves MinPlayersCount..MaxPlayersCount.
            if (PlayersCount < MaxPlayersCount)
            {
                PlayersCount++;
                UpdateUICount();
            }
        }

        if (input.GetLeftTriggred())
        {
            leftArrow.Animate();
            if (PlayersCount > MinPlayersCount)
            {
                PlayersCount--;
                UpdateUICount();
            }
        }
    }

    void UpdateUICount()
    {
        this.roomPlayerCountText.text = PlayersCount.ToString();
    }

    /// <summary>
    /// Redraws on enable so the label shows the kept count each time the panel is shown again.
    /// </summary>
    private void OnEnable()
    {
        UpdateUICount();
    }
}
