/*
 * An empty component class with no fields or behaviour.
 */
using UnityEngine;

public class UpgradeTTP : MonoBehaviour
{
}
