/// <summary>
/// Holds the world, player, input queue and music state; each tick applies queued player actions
/// before running world logic, so they take effect within that tick.
/// </summary>
public class Game
{
    public World world = new World();
    public FirstPersonController playerObject;
    public InputActionManager inputActionManager = new InputActionManager();
    public MusicManager musicManager = new MusicManager();

    public Game()
    {
        world.data.goalData.lifeSupportPointsRemaining = Constants.lifeSupportInitialTimeRemaining;
    }

    public void tick()
    {
        inputActionManager.applyAll(world);
        WorldLogic.tick(world);
    }
}
