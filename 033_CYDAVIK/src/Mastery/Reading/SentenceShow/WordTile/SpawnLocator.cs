using UnityEngine;
using CYDAVIK.Promises.V1;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;


namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// Holds the scene references for the stage, assigned in the inspector; it has no behaviour of
    /// its own.
    /// </summary>
    internal class SpawnLocator : MonoBehaviour
    {

        /// <summary>
        /// Spawn points for new tiles.
        /// </summary>
        public Transform[] SpawnLocationArray;    //| ----- Spawn Locations Used For Tiles
        /// <summary>
        /// Stage slots where the sentence is built; TileDropTarget.TargetIndex refers to a position
        /// in this sequence.
        /// </summary>
        public TileDropTarget[] DropTargets;    //| ----- Drop Targets Used For Tiles
        /// <summary>
        /// Bench slots where unused tiles wait.
        /// </summary>
        public TileDropTarget[] BenchTargets;    //| ----- Drop Targets Used For Droping Tiles On Bench
        public TileDropTarget[] FloorTargets;    //| ----- Drop Targets Used For Droping Tiles On Floor
        public SpriteRenderer ImgRenderer;        //| ----- Img Renderer To Render Our SentenceShowImg

        public GameObject LightGroup4;     //| ----- Group 4 Lights Under Stage Test
        public GameObject LightGroup5;     //| ----- Group 5 Lights Above Stage Test

        public GameObject[] LightGroup4Array;     //| ----- Array Of Group 4 Lights Under Stage
        public GameObject[] LightGroup5Array;     //| ----- Array Of Group 5 Lights Above Stage

        /// <summary>
        /// Used as the anchor when arranging the sentence on the stage.
        /// </summary>
        public Transform StageCenterPosition; //| ----- Formating Position On Stage
        /// <summary>
        /// Its world x is read by TileDropTarget to place the first stage slot.
        /// </summary>
        public Transform StageLeftPosition; //| ----- PracticeHintController Position On Stage
        public Transform StageRightPosition;      //| ----- PracticeHintController Position On Stage

        public Animator[] IntroAnimators; //| ----- All Of The Intro Animations In One Place 

        public Animator MainIntroAnimator;       //| ----- Main Intro Animations Animator Test To See If Animator Can Even Do What I want without the committing to much code 

        public Animator GameCameraAnimator;      //| ----- Animator To Play Game Camera Animations

        public Animator MainOutroAnimator;       //| ----- Animator For Stage Outro Animations

        public Animator[] SpecialAudienceOutroTiles;  //| ----- For the Audience Light Up Test


        public Animator[] Spotlights; //| ----- Spotlights Animator

        public Animator AudienceAnimator; //| ----- Audience Jumping Animator

        public Sprite TitleImage;

        /// <summary>
        /// Hidden during parts of the show.
        /// </summary>
        public GameObject AnswerTray; //| ----- Answer Tray To Make Invisable
        public GameObject Slider;     //| ----- Slider To Make Invisable
        public GameObject TileLight;     //| ----- TileLight To Make Invisable
        public GameObject HubRoomLight;     //| ----- HubRoomLight To Make Invisable

        public GameObject Confetti;

        public GameObject SentenceShowImgHolder;
        public GameObject SentenceShowImgHolderForOutro;

        public GameObject AudienceConfetti;

        public Animator ReadOutLoudIcon;

        public GameObject MeterConfetti;

        /// <summary>
        /// Parent object for the stage tile intro, played through StageTileIntroAnimators.
        /// </summary>
        public GameObject StageTileIntroMaster;
        public Animator[] StageTileIntroAnimators;

    }
}
