/*
 * Binds the SourceMatter prototype to the base prop behaviour, adding nothing.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SourceMatterBehaviour : PropBehaviour {
    public SourceMatterBehaviour() : base(PropPrototypeId.SourceMatter) { }
}
