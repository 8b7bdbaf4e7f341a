/// <summary>
/// Play modes; ModeBestScore and the four leaderboards are indexed by this order.
/// </summary>
public enum GameMode
{
    Blocks3,
    Blocks5,
    Fog,
    Invisual
}

public enum MapIndex
{
    Sky,
    Korea
}

public enum ButtonModeIndex
{
    Slide,
    Button
}
