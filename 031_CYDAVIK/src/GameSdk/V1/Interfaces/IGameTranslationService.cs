/*
 * Fetches, as a promise, the translated text for an element key within a glossary.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameTranslationService
	{
		IPromise<string> GetTranslationForKey(string glossaryKey, string elementKey);
	}
}
