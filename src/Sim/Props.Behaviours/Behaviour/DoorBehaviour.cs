/// <summary>
/// Door prop behaviour, defaulting to the single-item door prototype.
/// </summary>
public class DoorBehaviour : PropBehaviour
{
	public SectorId _editorOnly_sectorId = SectorId.None;

	public DoorBehaviour(PropPrototypeId propPrototypeId = PropPrototypeId.DoorSingleItem)
		: base(propPrototypeId)
	{
	}
}
