using UnityEngine;

// Counter: the first `step` child objects are shown.
public class BaseStepIndicator : MonoBehaviour
{
    public void SetState(int step)
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i < step);
    }
}
