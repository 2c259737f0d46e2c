/// <summary>
/// Contract for objects that can switch a highlight on and off.
/// </summary>
public interface IGetHighlighted
{
    void HighlightOn();
    void HighlightOff();
}
