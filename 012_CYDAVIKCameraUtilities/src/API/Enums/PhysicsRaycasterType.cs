/*
 * Chooses which raycaster the provider adds: Physics2DRaycaster or PhysicsRaycaster.
 */
namespace CYDAVIK.CameraUtilities.API.Enums
{
	public enum PhysicsRaycasterType : byte
	{
		Raycaster2D,
		Raycaster3D
	}
}
