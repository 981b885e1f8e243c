/*
 * Six boolean queries a menu can poll: four directions, ok and back.
 */
using UnityEngine;
using Rewired;

public interface IPlayerInputMenu
{
    bool GetLeftTrigger();

    bool GetRightTrigger();

    bool GetDownTrigger();

    bool GetUpTrigger();

    bool GetOkTrigger();

    bool GetBackTrigger();
}
