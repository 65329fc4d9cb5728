/*
 * Typed variant of IEntityComponent whose Settings and Setup use a concrete settings type T.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IEntityComponent<T> : IEntityComponent
		where T : IEntityComponentSettings
	{
		T Settings { get; set; }

		void Setup(T entityComponentSettings);
	}
}
