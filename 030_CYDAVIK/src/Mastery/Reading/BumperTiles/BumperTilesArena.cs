/*
 * Holds references to the scene's camera, crane, Bitsy, flag wipe and camera outro animators,
 * intro and outro positions and three playset objects, all set through serialized fields on the
 * scene object and exposed through read-only properties. Init passes the round count to Bitsy and
 * then initializes the crane; Dispose tears down only the crane, so Bitsy gets no matching
 * teardown here.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    /// <summary>
    /// A class that represents the main scene. All scene specific components should be added here.
    /// </summary>
    public class BumperTilesArena : MonoBehaviour
    {
        [SerializeField] private Camera _gameCamera;
        [SerializeField] private BumperTilesCrane _crane;
        [SerializeField] private BumperTilesBitsy _bitsy;
        [SerializeField] private Animator _flagWipeLeft;
        [SerializeField] private Animator _flagWipeRight;
        [SerializeField] private Animator _cameraOutro;
        [SerializeField] private Transform _introPos;
        [SerializeField] private Transform _outroPos;
        
        [SerializeField] private GameObject _playsetDefault;
        [SerializeField] private GameObject _playsetIntro;
        [SerializeField] private GameObject _playsetOutro;
        
        public Camera GameCamera
        {
            get { return _gameCamera; }
        }

        public BumperTilesCrane Crane
        {
            get { return _crane; }
        }

        public BumperTilesBitsy Bitsy
        {
            get { return _bitsy; }
        }
        
        public Animator FlagWipeLeft
        {
            get { return _flagWipeLeft; }
        }
        
        public Animator FlagWipeRight
        {
            get { return _flagWipeRight; }
        }
        
        public Animator CameraOutro
        {
            get { return _cameraOutro; }
        }
        
        public Transform IntroPos
        {
            get { return _introPos; }
        }
        
        public Transform OutroPos
        {
            get { return _outroPos; }
        }
        
        /// <summary>
        /// Returns the default playset object even though the property and field names differ;
        /// IntroMesh and OutroMesh likewise map to the intro and outro playsets.
        /// </summary>
        public GameObject PlaysetMesh
        {
            get { return _playsetDefault; }
        }
        
        public GameObject IntroMesh
        {
            get { return _playsetIntro; }
        }
        
        public GameObject OutroMesh
        {
            get { return _playsetOutro; }
        }

        /// <summary>
        /// Bitsy is set up before the crane; both serialized references must be assigned, or this
        /// call throws a NullReferenceException.
        /// </summary>
        public void Init(int roundCount)
        {
            Bitsy.Init(roundCount);
            Crane.Init();
        }

        public void Dispose()
        {
            Crane.Dispose();
        }
    }
}
