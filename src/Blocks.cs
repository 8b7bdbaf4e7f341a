using UnityEngine;

/// <summary>
/// One column: BlockNum is its step number, Pos its offset from the landing line.
/// </summary>
public class Blocks : MonoBehaviour
{
    public int BlockNum;
    public int Pos;
}
