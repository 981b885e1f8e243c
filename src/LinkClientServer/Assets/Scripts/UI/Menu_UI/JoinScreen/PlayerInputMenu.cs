/*
 * Turns one Rewired player's actions, looked up by id on each access, into menu navigation
 * signals. Left and right read button presses, while up and down compare an axis against a
 * threshold. Each of the four directions keeps a flag, so it returns true only on the first call
 * after its input turns on and clears once the input is off.
 */
using Rewired;

public class PlayerInputMenu : IPlayerInputMenu
{
    public int playerId;

    private Player player
    {
        get
        {
            // Yields null until Rewired's input system is ready.
            if (!ReInput.isReady) return null;
            return ReInput.players.GetPlayer(playerId);
        }
    }

    /// <summary>
    /// Up and down count only above this value: 0.7 triggers, but exactly 0.6 does not.
    /// </summary>
    private const float triggredValue = 0.6f;
    
    private bool triggerRight = false;
    private bool triggerLeft = false;
    private bool triggerDown = false;
    private bool triggerUp = false;
    private string RightInputName = "Right";
    private string HorizontalAxisInputName = "UIHorizontal";
    private string LeftInputName = "Left";
    private string DownInputName ="Down";
    private string UpInputName = "Up";
    private string OkInputName = "ButtonA";
    private string BackInputName = "ButtonB";

    public PlayerInputMenu(int playerId)
    {
        this.playerId = playerId;
    }
    public bool GetLeftTrigger()
    {
        var input = player.GetButtonDown(LeftInputName);
        // The flag makes repeat calls while the press is still reported, such as two within one
        // frame, return false.
        if (input && !triggerLeft)
        {
            triggerLeft = true;
            return true;
        }
        if (!input)
        {
            triggerLeft = false;
        }
        return false;
    }

    public bool GetRightTrigger()
    {
        var input = player.GetButtonDown(RightInputName);
        if (input && !triggerRight)
        {
            triggerRight = true;
            return true;
        }
        if (!input)
        {
            triggerRight = false;
        }
        return false;
    }
    
    public bool GetDownTrigger()
    {
        // Axis 0.8 on two calls returns true then false; falling to 0.3 resets the flag, so 0.8
        // again returns true.
        var input = player.GetAxis(DownInputName) > triggredValue;
        if (input && !triggerDown)
        {
            triggerDown = true;
            return true;
        }
        if (!input)
        {
            triggerDown = false;
        }
        return false;
    }
    
    public bool GetUpTrigger()
    {
        var input = player.GetAxis(UpInputName) > triggredValue;
        if (input && !triggerUp)
        {
            triggerUp = true;
            return true;
        }
        if (!input)
        {
            triggerUp = false;
        }
        return false;
    }
    
    public bool GetOkTrigger()
    {
        // Unlike the directions, Ok and Back have no flag and pass the press straight through.
        return player.GetButtonDown(OkInputName);
    }
    
    public bool GetBackTrigger()
    {
        return player.GetButtonDown(BackInputName);
    }
}
