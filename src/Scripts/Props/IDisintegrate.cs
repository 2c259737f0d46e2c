/// <summary>
/// Contract for objects that can be disintegrated under a given interaction mode.
/// </summary>
public interface IDisintegrate
{
    void Disintegrate(InteractionMode interactionMode);
}
