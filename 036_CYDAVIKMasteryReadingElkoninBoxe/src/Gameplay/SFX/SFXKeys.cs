/*
 * Bundles this game's sound-effect keys into one object. The constructor sets all twenty-six
 * string values once, and after that they can only be read because every setter is private.
 * WordUnguidedGameplaySettings carries an instance as its SFXKeys property, so gameplay code
 * reaches these keys through the settings object.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX
{
    /// <summary>
    /// Holds values only and has no behaviour beyond the constructor, so any lookup or playback of
    /// these keys happens in the code that reads them.
    /// </summary>
    internal class SFXKeys
    {
        public string EntranceDog { get; private set; }
        public string EntranceBlurtBounce { get; private set; }
        public string EntranceBonePileMove { get; private set; }
        public string Pickup { get; private set; }
        public string BoneDrop { get; private set; }
        public string BlurtDrop { get; private set; }
        public string DogHeadTurnMouthOpen { get; private set; }
        public string DogBoneChew { get; private set; }
        public string BlurtsWalkIn { get; private set; }
        /// <summary>
        /// Stored as a plain string like the rest; nothing in this class fills in or checks a
        /// format, so whatever the caller passes is returned unchanged.
        /// </summary>
        public string BlurtBounceFormat { get; private set; }
        public string CardPop { get; private set; }
        public string DogListen { get; private set; }
        public string DropElkoninBox { get; private set; }
        public string SubmitButton { get; private set; }
        public string WA { get; private set; }
        public string CA { get; private set; }
        public string Slider { get; private set; }
        public string DogEarSpin { get; private set; }
        public string DogPant { get; private set; }
        public string ExitEarHop { get; private set; }
        public string ExitGrabCard { get; private set; }
        public string ExitTotem { get; private set; }
        public string ExitTailSlide { get; private set; }
        public string ExitFlip { get; private set; }
        public string CelebrationLoop { get; private set; }
        public string MusicLoop { get; private set; }

        /// <summary>
        /// All twenty-six parameters are strings taken by position. If two arguments are swapped at
        /// the call site, the code still compiles and the wrong key is silently attached to a
        /// property; named arguments guard against that. No argument is checked, so a null or empty
        /// key is stored as given and only shows up when a reader uses it.
        /// </summary>
        public SFXKeys(string entranceDog, 
                       string entranceBlurtBounce, 
                       string entranceBonePileMove, 
                       string pickup, 
                       string boneDrop, 
                       string blurtDrop, 
                       string dogHeadTurnMouthOpen, 
                       string dogBoneChew, 
                       string blurtsWalkIn, 
                       string blurtBounceFormat, 
                       string cardPop, 
                       string dogListen,
                       string dropElkoninBox,
                       string submitButton,
                       string wa,
                       string ca,
                       string slider,
                       string dogEarSpin,
                       string dogPant,
                       string exitEarHop,
                       string exitGrabCard,
                       string exitTotem,
                       string exitTailSlide,
                       string exitFlip,
                       string celebrationLoop,
                       string musicLoop)
        {
            EntranceDog = entranceDog;
            EntranceBlurtBounce = entranceBlurtBounce;
            EntranceBonePileMove = entranceBonePileMove;
            Pickup = pickup;
            BoneDrop = boneDrop;
            BlurtDrop = blurtDrop;
            DogHeadTurnMouthOpen = dogHeadTurnMouthOpen;
            DogBoneChew = dogBoneChew;
            BlurtsWalkIn = blurtsWalkIn;
            BlurtBounceFormat = blurtBounceFormat;
            CardPop = cardPop;
            DogListen = dogListen;
            DropElkoninBox = dropElkoninBox;
            SubmitButton = submitButton;
            WA = wa;
            CA = ca;
            Slider = slider;
            DogEarSpin = dogEarSpin;
            DogPant = dogPant;
            ExitEarHop = exitEarHop;
            ExitGrabCard = exitGrabCard;
            ExitTotem = exitTotem;
            ExitTailSlide = exitTailSlide;
            ExitFlip = exitFlip;
            CelebrationLoop = celebrationLoop;
            MusicLoop = musicLoop;
        }
    }
}
