/*
 * Observable value: setting Value stores it, then calls the typed listeners with it and after them
 * the untyped ones, even when the value did not change.
 */
using System;

public class Property<T>
{
    private T value;
    private Action<T> onChange;
    private Action onChangeNoValue;

    public Property()
    {
    }

    public Property(T value)
    {
        this.value = value;
    }

    public T Value
    {
        get { return value; }
        set
        {
            this.value = value;
            onChange?.Invoke(value);
            onChangeNoValue?.Invoke();
        }
    }

    public void AddEvent(Action<T> action, object owner = null)
    {
        onChange += action;
    }

    public void AddEventAndFire(Action<T> action, object owner = null)
    {
        AddEvent(action, owner);
        // Fires only the listener just added, with the current value; listeners added earlier are
        // not called.
        action(value);
    }

    public void AddEvent(Action action)
    {
        onChangeNoValue += action;
    }

    public void RemoveEvent(Action action)
    {
        onChangeNoValue -= action;
    }
}
