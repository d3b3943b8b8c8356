/// <summary>
/// A picker icon that the picker can press as if it were clicked.
/// </summary>
public interface IIconController
{
    void PointerPress();
}
