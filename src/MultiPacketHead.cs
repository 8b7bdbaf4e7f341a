/*
 * Serializable base holding an integer packet type and a player slot index for the derived
 * messages.
 */
using UnityEngine;

[System.Serializable]
public class MultiPacketHead
{
	public int PacketType;
    public int PlayerSlotIndex;
}
