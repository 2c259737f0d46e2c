using UnityEngine;

public class PiperMain : MonoBehaviour
{
    public static PiperMain p;
    public Game game;

    private void Awake()
    {
        p = this;
    }
}
