/*
 * Base for removable panels that recolour themselves by sector. On reset, every active
 * DoorSectorMaterialChanger child gets the material indexed by the prop's sector, and the primary
 * action reads Remove Panel.
 */
using UnityEngine;
using UnityEngine.UIElements;

public abstract class SectorPanel : DeconstructableSingleItemBehavior {
    public Material[] sectorMaterials;

    public SectorId _editorOnly_sectorId = SectorId.None;

    protected SectorPanel(PropPrototypeId propPrototypeId) : base(propPrototypeId) { }

    unsafe public override void resetVisualisation(bool isNewlyPlacedByPlayer)
    {
        base.resetVisualisation(isNewlyPlacedByPlayer);
        var sectorId = propHandle.p->data.collectable.sector;
        // Skipped for SectorId.None or when the array has no entry at that index; e.g. a sector
        // value of 3 needs at least four materials.
        if (sectorId != SectorId.None && sectorMaterials != null && sectorMaterials.Length > (sbyte)sectorId)
        {
            var material = sectorMaterials[(sbyte)sectorId];
            var changers = GetComponentsInChildren<DoorSectorMaterialChanger>();
            foreach (var changer in changers)
            {
                changer.SetMaterial(material);
            }
        }
    }

    public override void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        base.GetPrimaryVerb(out text, out actionEnabled, out errorMessage);
        text = "Remove Panel";
    }
}
