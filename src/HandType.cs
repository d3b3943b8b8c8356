/// <summary>
/// Names three hand states: open, closed and grip.
/// </summary>
public enum HandType
{
    OPEN,
    CLOSED,
    GRIP
}
