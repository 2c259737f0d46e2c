using UnityEngine;

// Stack preview: child objects start..start+count-1 are shown.
public class HologramStack : MonoBehaviour
{
    public void SetVisibleRange(int start, int count)
    {
        // Every child outside the range is hidden, so a count of 0 hides them all.
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i >= start && i < start + count);
    }
}
