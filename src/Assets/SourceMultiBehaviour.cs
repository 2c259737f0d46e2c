/*
 * Prop behaviour for the SourceMulti prototype, holding two item socket references and an
 * editor-set fluid type, and exposing its prop handle.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class SourceMultiBehaviour : PropBehaviour {

    public ItemSocket upgrade0;
    public ItemSocket upgrade1;
    
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("fluidType")]
    public FluidPrototypeId editorOnly_fluidType = FluidPrototypeId.Spark;

    public SourceMultiBehaviour() : base(PropPrototypeId.SourceMulti) { }

    public PropHandle GetHandle() {
        return propHandle;
    }
}
