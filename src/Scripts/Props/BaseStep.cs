using UnityEngine;

// One of several states: only child object number `step` is shown.
public class BaseStep : MonoBehaviour
{
    public void Init()
    {
        SetState(0);
    }

    public void SetState(int step)
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i == step);
    }
}
