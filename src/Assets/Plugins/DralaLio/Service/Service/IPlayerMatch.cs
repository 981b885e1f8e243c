/// <summary>
/// Contract for anything that exposes a byte player id, read-only through the interface.
/// </summary>
public interface IPlayerMatch
{
    byte PlayerId { get; }
}
