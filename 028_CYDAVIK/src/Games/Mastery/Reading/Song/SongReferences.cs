/*
 * Scene references for the song activity, assigned in the Unity inspector and fetched by
 * SongController through GetComponent.
 */
using UnityEngine;
using CYDAVIK.Mastery.Reading.Videos;

namespace CYDAVIK.Games.Mastery.Reading.Song
{
    public class SongReferences : MonoBehaviour
    {
        public Component FullScreenVideoScreen = default!;
        public Camera Camera = default!;
        public LetterBoxHandler LetterBoxHandler = default!;
    }
}
