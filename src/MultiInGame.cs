/*
 * Serializable message that adds a float score to the shared header.
 */
using UnityEngine;

[System.Serializable]
public class MultiInGame : MultiPacketHead
{
    public float Score;
}
