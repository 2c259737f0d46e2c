/// <summary>
/// A sector panel whose prototype defaults to PanelCover2x1.
/// </summary>
public class PanelCoverBehaviour : SectorPanel {
    public PanelCoverBehaviour(PropPrototypeId propPrototypeId = PropPrototypeId.PanelCover2x1) : base(propPrototypeId) { }
}
