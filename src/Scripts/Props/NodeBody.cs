/*
 * Lists the connection point bodies that belong to one node of a prop.
 */
using System.Collections.Generic;
using UnityEngine;

public class NodeBody : MonoBehaviour
{
    public List<ConnectionPointBody> myConnectionPointBodies = new List<ConnectionPointBody>();
}
