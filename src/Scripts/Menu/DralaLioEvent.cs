/*
 * Static broadcast of sound on/off events: Trigger wraps the type in a struct and invokes every
 * Triggered subscriber.
 */
using System;

public enum DralaLioEventTypes
{
    EnableSFX,
    DisableSFX
}

public struct DralaLioEvent
{
    public DralaLioEventTypes EventType;

    public static event Action<DralaLioEvent> Triggered;

    public static void Trigger(DralaLioEventTypes eventType)
    {
        Triggered?.Invoke(new DralaLioEvent { EventType = eventType });
    }
}
