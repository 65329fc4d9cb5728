/*
 * Creates an IGame from JSON text or from an already-built payload; ShouldLog is a settable flag.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameFactory
	{
		bool ShouldLog { get; set; }

		IGame Create(string json);
		IGame Create(IGamePayload gamePayload);
	}
}
