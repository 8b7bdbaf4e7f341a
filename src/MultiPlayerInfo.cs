/*
 * Serializable header extension with a player's name, participant id, point total, and chosen
 * character and pet numbers.
 */
using UnityEngine;

[System.Serializable]
public class MultiPlayerInfo : MultiPacketHead {
	public string PlayerName;
	public string ParticipantId;
	public int MultiPoint;
    public int CharacterNum;
    public int PetNum;
	
	/// <summary>
	/// Writes each of the five fields to the Unity console as its own log line.
	/// </summary>
	public void ShowDebug() {
		Debug.Log("PlyerName : " + PlayerName);
		Debug.Log("ParticipantId : " + ParticipantId);
		Debug.Log("MultiPoint : " + MultiPoint);
        Debug.Log("CharacterNum : " + CharacterNum);
        Debug.Log("PetNum : " + PetNum);
	}
}
