using UnityEngine;

// On/off light: its child objects are shown while the state is on.
public class BaseIndicator : MonoBehaviour
{
    public void SetState(bool state, bool immediate = false)
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(state);
    }
}
