/*
 * Declares the score tree controller. It adds and clears word cards, reports the card count and
 * whether words earned are at maximum, limits and tracks nest tiles and plays group reactions on
 * them, and shows the score scene.
 */
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.ScoreTree
{
	internal interface IScoreTreeController : IController<IScoreTreeModel, IScoreTreeView>
	{
		void SetTrigger(string trigger);
		void Reset();
		IGameWorldController WorldController { get; set; }
		Transform AddNewCard(string word, string materialName);
		void RemoveAllCards();
		void ShowScoreScene(bool toActive);
		bool WordsEarnedAtMax();
		int GetNumberOfCards();
		void DisableUnusedNests(int nestsToUse);
		Transform GetCurrentNestTransform();
		void AddTileReferenceToList(WordBirdTile tileToAdd);
		void MakeAllNestTilesGiggle();
		void MakeAllNestTilesCelebrate();
		void MakeAllNestTilesDisappointed();
		void UpdateScoreTreeTexture(int num);
		void MakeAllNestTilesIdle();
		Transform GetTransform { get; }
	}
}
