/*
 * Prop behaviour for the SourceSmall prototype, with an editor-set fluid type defaulting to
 * FixFoam that also loads under the stored name fluidType.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class SourceSmallBehaviour : PropBehaviour {
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("fluidType")]
    public FluidPrototypeId editorOnly_fluidType = FluidPrototypeId.FixFoam;
    
    public SourceSmallBehaviour() : base(PropPrototypeId.SourceSmall) { }

    public PropHandle GetHandle() {
        return propHandle;
    }
}
