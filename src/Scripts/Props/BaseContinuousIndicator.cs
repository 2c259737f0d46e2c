using UnityEngine;

// 0..1 gauge: the first round(state * childCount) child objects are shown.
public class BaseContinuousIndicator : MonoBehaviour
{
    public float state;

    public void SetState(float state)
    {
        this.state = Mathf.Clamp01(state);
        int lit = Mathf.RoundToInt(this.state * transform.childCount);
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i < lit);
    }
}
