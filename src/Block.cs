using UnityEngine;

/// <summary>
/// One slot of a column; Type is its colour index.
/// </summary>
public class Block : MonoBehaviour
{
    public int Type;
}
