namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
	public interface ISkinnable
	{
		/// <summary>
		/// Takes a path string, not a loaded asset.
		/// </summary>
		void ApplySkin( string skinPath );
	}
}
