/// <summary>
/// The layer a user takes in a cell; None is only used as a check that matches any layer.
/// </summary>
public enum CellObjectType
{
    DEFAULT,
    Agent,
    None,
    BACKGROUND
}
