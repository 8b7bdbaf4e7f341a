/*
 * Serializable header extension carrying a float score, a point total, and character and pet
 * numbers.
 */
using UnityEngine;

[System.Serializable]
public class MultiResult : MultiPacketHead
{
    public float Score;
    public int MultiPoint;
    public int CharacterNum;
    public int PetNum;
}
