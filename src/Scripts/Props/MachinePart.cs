/*
 * Child part of a prop; PropBehaviour fills in owner and calls these overridable hooks.
 */
using UnityEngine;

public class MachinePart : MonoBehaviour
{
    public GameObject owner;

    public virtual void resetVisualization()
    {
    }

    public virtual void updateVisualization()
    {
    }
}
