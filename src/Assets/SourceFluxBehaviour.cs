/*
 * Binds the SourceFlux prototype to the base prop behaviour, adding nothing.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class SourceFluxBehaviour : PropBehaviour {
    public SourceFluxBehaviour() : base(PropPrototypeId.SourceFlux) { }
}
