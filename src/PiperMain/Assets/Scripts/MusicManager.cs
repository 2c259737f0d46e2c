using UnityEngine;

// No audio here: the state is kept and each change is logged.
public class MusicManager
{
    public MusicState state { get; private set; } = MusicState.Stopped;

    public void setState(MusicState state)
    {
        if (state != this.state)
            Debug.Log("Music: " + state);
        this.state = state;
    }
}
