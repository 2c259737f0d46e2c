public class Game
{
    public World world;
    public FirstPersonController playerObject;
    public InputActionManager inputActionManager = new InputActionManager();
    public MusicManager musicManager = new MusicManager();
}
