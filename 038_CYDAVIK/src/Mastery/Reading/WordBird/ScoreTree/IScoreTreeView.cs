/*
 * Declares the score tree view, matching the controller's card and nest-tile members. It adds
 * LocateTileTransforms and TransformsFound, which reports how many transforms that search located.
 */
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.ScoreTree
{
	internal interface IScoreTreeView : IView<IScoreTreeModel>
	{
		void SetTrigger(string trigger);
		void Reset();
		void LocateTileTransforms();
		int TransformsFound { get; }
		Transform AddNewCard(string word, string materialName);
		void RemoveAllCards();
		bool WordsEarnedAtMax();
		int GetNumberOfCards();
		void DisableUnusedNests(int nestsToUse);
		Transform GetCurrentNestTransform();
		void AddTileReferenceToList(WordBirdTile tileToAdd);
		void MakeAllNestTilesGiggle();
		void MakeAllNestTilesDisappointed();
		void MakeAllNestTilesCelebrate();
		void MakeAllNestTilesIdle();
		void UpdateScoreTreeTexture(int num);
		Transform GetTransform { get; }
	}
}
