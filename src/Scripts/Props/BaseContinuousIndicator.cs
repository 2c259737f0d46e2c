using UnityEngine;

// 0..1 gauge: the first round(state * childCount) child objects are shown.
public class BaseContinuousIndicator : MonoBehaviour
{
    public void SetState(float state)
    {
        int lit = Mathf.RoundToInt(Mathf.Clamp01(state) * transform.childCount);
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i < lit);
    }
}
