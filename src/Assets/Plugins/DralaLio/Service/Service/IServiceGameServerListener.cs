/*
 * Callbacks keyed by a byte player id for joins, time-sync requests, and tick inputs sent singly
 * or as arrays.
 */
using UnityEngine;

public interface IServiceGameServerListener
{
    void PlayerJoined(byte playerId);
    void TimeSyncRequest(byte playerId, uint timeMs);
    void SendInputs(uint tickId, byte playerId, TickInput tickInput, uint lastStateTickId);
    void SendInputs(uint tickId, byte playerId, TickInput[] tickInputs);
}
