/*
 * Polls Rewired players for menu buttons and turns held directions into one-shot presses. Button
 * queries succeed if any player reports the action. The Triggred methods add edge detection with a
 * 0.6 threshold and a per-direction latch, so a held input reports true once and must drop to the
 * threshold or below before it can fire again. Vertical triggers read only player 0's UIVertical
 * axis.
 */
using Rewired;
using UnityEngine;

public class MenuInputManager : SingletonMB<MenuInputManager>
{
    /// <summary>
    /// Shared by all four directions; GetLeft and GetRight return only 1 or 0, so for them it just
    /// tells held from released.
    /// </summary>
    private const float triggredValue = 0.6f;
    private bool triggredLeft = false;
    private bool triggredRight = false;
    private bool triggredUp = false;
    private bool triggredDown = false;

    public bool ButtonADown()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButtonDown("ButtonA"))
            {
                return true;
            }
        }

        return false;
    }
    
    public bool ButtonAHold()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButton("ButtonA"))
            {
                return true;
            }
        }

        return false;
    }

    public float ButtonATimePressed()
    {
        // Maximum ButtonA press time over all players; 0 when there are no players.
        float timePressed = 0;
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            timePressed = Mathf.Max(timePressed, (float)ReInput.players.GetPlayer(i).GetButtonTimePressed("ButtonA"));
        }

        return timePressed;
    }
    
    public bool ButtonYDown()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButtonDown("ButtonY"))
            {
                return true;
            }
        }

        return false;
    }
    
    public bool ButtonBDown()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButtonDown("ButtonB"))
            {
                return true;
            }
        }

        return false;
    }
    public bool ButtonBHold()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButton("ButtonB"))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// 1 if any player holds Left, else 0.
    /// </summary>
    public float GetLeft()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButton("Left"))
            {
                return 1;
            }
        }

        return 0;
    }
    
    public float GetRight()
    {
        for (int i = 0; i < ReInput.players.playerCount; i++)
        {
            if (ReInput.players.GetPlayer(i).GetButton("Right"))
            {
                return 1;
            }
        }

        return 0;
    }
    
    public bool GetLeftTriggred()
    {
        var left = GetLeft();
        // Rising edge: true only on the call that first sees left above the threshold, after which
        // the latch blocks further trues. It clears on the first later call that finds left
        // released, so a release between calls is seen only then.
        if (left > triggredValue && !triggredLeft)
        {
            triggredLeft = true;
            return true;
        }
        else
        {
            if (triggredLeft && left <= triggredValue)
            {
                triggredLeft = false;
            }
            return false;
        }
    }
        
    public bool GetRightTriggred()
    {
        var right = GetRight();
        if (right > triggredValue && !triggredRight)
        {
            triggredRight = true;
            return true;
        }
        else
        {
            if (triggredRight && right <= triggredValue)
            {
                triggredRight = false;
            }
            return false;
        }
    }
    
    public bool GetUpTriggred()
    {
        // Positive UIVertical counts as up.
        var up = ReInput.players.GetPlayer(0).GetAxis("UIVertical");
        if (up > triggredValue && !triggredUp)
        {
            triggredUp = true;
            return true;
        }
        else
        {
            if (triggredUp && up <= triggredValue)
            {
                triggredUp = false;
            }

            return false;
        }
    }
        
    public bool GetDownTriggred()
    {
        var down = ReInput.players.GetPlayer(0).GetAxis("UIVertical");
        // UIVertical below -0.6 counts as down. Its latch is separate from up's, so flicking from
        // up to down fires down without waiting.
        if (down < -triggredValue && !triggredDown)
        {
            triggredDown = true;
            return true;
        }
        else
        {
            if (triggredDown && down > -triggredValue)
            {
                triggredDown = false;
            }

            return false;
        }
    }
}
