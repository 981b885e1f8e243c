/// <summary>
/// Enumerations used across the game code: match states, teams, ball modifiers, pre-spawn ball
/// types, modifier and event kinds, player actions and score update kinds, all numbered implicitly
/// from 0.
/// </summary>
public enum GameState
{
    waiting,
    starting,
    playing,
    ended
}

public enum Team
{
    None,
    Red,
    Blue
}

public enum BallModifierType
{
    Spike,
    Explosive,
    Rainbow,
    HotPotato
}

public enum PreSpawnBallType
{
    Normal,
    Spike,
    Explosive
}

public enum ModifierDataType
{
    Speed,
    Invincible,
    HotPotato
}

public enum EventDataType
{
    Activate,
    Deactivate
}

public enum PlayerActionType
{
    Kick,
    Roll,
    Fall
}

public enum UpdateScoreEventType
{
    Add,
    Remove,
    Reset
}
