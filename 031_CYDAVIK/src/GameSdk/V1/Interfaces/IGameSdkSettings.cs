/*
 * Exposes the SDK's dependency container read-only, plus a Reset.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameSdkSettings
	{
		IContainer Container { get; }

		void Reset();
	}
}
