public class MusicManager
{
    public MusicState state;

    public void setState(MusicState state)
    {
        this.state = state;
    }
}
