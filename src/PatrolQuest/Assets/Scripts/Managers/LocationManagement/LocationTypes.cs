namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement
{
	/// <summary>
	/// Location IDs: each name is also the prefab name under Resources/Locations and the MapItem
	/// location ID. Menu is the map's start position.
	/// </summary>
	public enum LocationTypes
	{
		Menu,
		Hospital,
		Toska,
		Mouse,
		Pierrots,
		Tolik,
		Karabas,
		Vizir
	}
}
