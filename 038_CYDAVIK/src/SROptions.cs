/*
 * Debug cheat entries for the Word Bird 2.0 scene, grouped and labelled through Category and
 * DisplayName attributes. Each action method finds the active object named
 * "WordBird_Scene(Clone)", fetches its WordBirdGameplayController and forwards the value held in
 * the matching property; if the object or the component is missing, the call does nothing.
 */
using UnityEngine;
using System.ComponentModel;
public class SROptions
{
    [Category("Word Bird 2.0 Round Cheats")]
    [DisplayName("Round Number")]
    public int WordBirdRoundNumber { get; set; } 
    [Category("Word Bird 2.0 Round Cheats")]
    [DisplayName("GO TO ROUND")]
    public void GoToWordBirdTwoRound()
    {
        // GameObject.Find matches only active objects by exact name; "(Clone)" is the suffix Unity
        // gives an instantiated copy.
        GameObject wordBirdScene = GameObject.Find("WordBird_Scene(Clone)");
        if (wordBirdScene != null)
        {
            CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.WordBirdGameplayController gameController = wordBirdScene.GetComponent<CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.WordBirdGameplayController>();
            if (gameController != null)
            {
                // WordBirdRoundNumber is 0 until set and is passed on unchecked.
                gameController.JumpToRoundNumber(WordBirdRoundNumber);
            }
        }
    }

    [Category("Word Bird 2.0 House and Tileset Cheats")]
    [DisplayName("Print Tile Colors")]
    public void GetTileMaterialColorList()
    {
        GameObject wordBirdScene = GameObject.Find("WordBird_Scene(Clone)");
        if (wordBirdScene != null)
        {
            CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.WordBirdGameplayController gameController = wordBirdScene.GetComponent<CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.WordBirdGameplayController>();
            if (gameController != null)
            {
                gameController.PrintTileMaterialColorList();
            }
        }
    }

    [Category("Word Bird 2.0 House and Tileset Cheats")]
    [DisplayName("Bird House Theme")]
    public string WordBirdHouseTheme { get; set; }
    [Category("Word Bird 2.0 House and Tileset Cheats")]
    [DisplayName("Swap Bird House")]
    public void SwapBirdHouseTheme()
    {
        GameObject wordBirdScene = GameObject.Find("WordBird_Scene(Clone)");
        if (wordBirdScene != null)
        {
            CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.WordBirdGameplayController gameController = wordBirdScene.GetComponent<CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.WordBirdGameplayController>();
            if (gameController != null)
            {
                // WordBirdHouseTheme is null until set and is forwarded unchanged.
                gameController.SwapBirdHouseTheme(WordBirdHouseTheme);
            }
        }
    }
}
