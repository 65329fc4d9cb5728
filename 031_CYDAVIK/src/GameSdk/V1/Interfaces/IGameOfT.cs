/*
 * Game variant whose Settings and Setup use a concrete settings type T.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGame<T> : IGame
		where T : IGameSettings
	{
		T Settings { get; set; }

		void Setup(T gameSettings);
	}
}
