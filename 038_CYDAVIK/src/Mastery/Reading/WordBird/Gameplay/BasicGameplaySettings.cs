/*
 * Holds the settings a WordBird game session reads. Seven small classes each gather one family of
 * string keys: narrator voice-over lines, sound effects, phoneme formats, Chickee lines, tile word
 * formats, narrator letter formats and the chant format. BasicGameplaySettings bundles one
 * instance of each with the data names, sound bank keys, helping-hand view, coroutine tag, nest
 * count and module number. Every class works the same way: its one constructor takes one argument
 * per property and copies it in, and because all setters are private nothing in these classes
 * changes a value afterwards. No argument is checked, so null or empty keys reach whatever reads
 * them.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.WordBird.HelpingHand;

namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay
{
    /// <summary>
    /// Carries the narrator voice-over keys as read-only strings. A change to this set touches
    /// three places kept in step: the property, its constructor parameter and its assignment.
    /// </summary>
    internal class NarratorVoKeys
    {

        #region Properties

        /// <summary>
        /// Each property is an independent key; nothing in this class relates one property to
        /// another or picks between them.
        /// </summary>
        public string DragThatLetterIntoTheBox { get; private set; }
        public string DragTheFirstLetterOfTheWord { get; private set; }
        public string DragTheLastLetterOfTheWord { get; private set; }
        public string DragTheSliderToBlendTheSoundsOfTheLetter { get; private set; }
        public string FillInAllTheNestsBeforeTimesUpToWinTheGame { get; private set; }
        public string FindTheWord { get; private set; }
        public string HeyBird { get; private set; }
        public string IfYouThinkTheseLettersMakeTheWord { get; private set; }
        public string IfYouThinkThisIsTheWord { get; private set; }
        public string LetsSoundItOut { get; private set; }
        public string ListenToTheSoundsInThisWord { get; private set; }
        public string TapHere { get; private set; }
        public string TapTheCheckmark { get; private set; }
        public string ThatDoesntSoundRight { get; private set; }
        public string ThatsAlmostRight { get; private set; }
        public string TheBirdWantsTheWord { get; private set; }
        /// <summary>
        /// Alt variants such as this one are separate keys from their base names, not fallbacks;
        /// both must be supplied, and nothing here chooses between them.
        /// </summary>
        public string TheBirdsGotTheWordAlt { get; private set; }
        public string TheBirdsGotTheWord { get; private set; }
        public string WhatsTheWord { get; private set; }
        public string WhatsTheFirstLetterInTheWord { get; private set; }
        public string WhatsTheLastLetterInTheWord { get; private set; }
        public string WindTheClockForANewWord { get; private set; }
        public string WindUpTheClockToGetStarted { get; private set; }
        public string BuildTheWord { get; private set; }
        public string DragTheMiddleLetterOfTheWord { get; private set; }
        public string ThatsRight { get; private set; }
        public string TimeToPlayWordBird { get; private set; }
        public string ToTheBox { get; private set; }
        public string YouveEarnedThisWord { get; private set; }
        /// <summary>
        /// The only array in this class. The constructor stores the reference it is given, so later
        /// changes the caller makes to that array show through this property, and a null or empty
        /// array is kept as passed.
        /// </summary>
        public string[] Congrats { get; private set; }
        public string AndWonTheGame { get; private set; }
        public string ALetterIsMissingNoticing { get; private set; }
        public string ALetterIsMissingShocked { get; private set; }
        public string BuildTheWordAlt { get; private set; }
        public string DragItToTheBox { get; private set; }
        public string DragItToTheFirstSpot { get; private set; }
        public string DragItToTheLastSpot { get; private set; }
        public string DragItToTheMiddleSpot { get; private set; }
        public string DragTheLettersInOrderToBuildTheWord { get; private set; }
        public string DragTheLettersThatStand { get; private set; }
        public string DragThisWordToTheBox { get; private set; }
        public string FillAllTheNestsWithWordsYouMake { get; private set; }
        public string FindTheWordsTheBirdWants { get; private set; }
        public string Here { get; private set; }
        public string IsTheFirstLetterInTheWord { get; private set; }
        public string IsTheLastLetterInTheWord { get; private set; }
        public string IsTheMiddleLetterInTheWord { get; private set; }
        public string LetsTryThatAgainLater { get; private set; }
        public string LetsTryThisWordAgainLater { get; private set; }
        public string NoWords { get; private set; }
        public string NowYouHave { get; private set; }
        public string ThatsIt { get; private set; }
        public string ThatsTheFirstSoundInTheWord { get; private set; }
        public string ThatsTheLastSoundInTheWord { get; private set; }
        public string ThatsTheMiddleSoundInTheWord { get; private set; }
        public string ThatsTheWord { get; private set; }
        public string TheFirstLetterIs { get; private set; }
        public string TheLastLetterIs { get; private set; }
        public string TheMiddleLetterIs { get; private set; }
        public string ThisTimeReadAllTheWords { get; private set; }
        public string TimeToBuildTheWholeWord { get; private set; }
        public string WhenIBlendTheLettersIGet { get; private set; }
        public string WindUpTheClockLikeThis { get; private set; }
        public string YouCanBuildTheWholeWord { get; private set; }
        public string YouFilledInAllTheNests { get; private set; }
        public string YouveEarnedAWordForYourTree { get; private set; }
        public string YouveEarnedABonusWord { get; private set; }
        public string YouveEarnedABonus { get; private set; }
        public string YouveEarnedAllTheWords { get; private set; }
        /// <summary>
        /// Keys whose names end in Format are stored like any other string; this class neither
        /// fills in nor validates any placeholders they may contain.
        /// </summary>
        public string WordEmphasizedAllFormat { get; private set; }
        public string DragLetterXFormat { get; private set; }
        public string XWordsFormat { get; private set; }
        public string GoodTry { get; private set; }
        public string ButYouDidntWinThisTime { get; private set; }
        public string KeepPracticingYoullGetBetter { get; private set; }
        public string Listen { get; private set; }
        public string WelcomeBack { get; private set; }
        public string TheseLettersMakeTheWord { get; private set; }
        public string LetsCheckToSeeIfTheseLettersMakeTheWord { get; private set; }
        public string DragTheSliderUnderTheLettersAndBlendTheirSoundsAsYouGo { get; private set; }
        public string DragHere { get; private set; }
        public string LetsMakeWordsForTheBird { get; private set; }
        public string ReadyToPlay { get; private set; }
        public string TapHereToGetStarted { get; private set; }
        public string YouGotIt { get; private set; }
        public string DragTheLetters { get; private set; }
        public string DragTheLettersAlt { get; private set; }
        public string WhatsTheMiddleLetterInTheWord { get; private set; }
        public string ThatsItAlt { get; private set; }
        /// <summary>
        /// The singular, plural and "letter or letters" wordings from here down are distinct keys;
        /// deciding which one fits a given word is left to the code that reads them.
        /// </summary>
        public string AreTheFirstLettersInTheWord { get; private set; }
        public string AreTheLastLettersInTheWord { get; private set; }
        public string DragTheFirstLetterOrLetters { get; private set; }
        public string DragTheFirstLetterOrLettersOfTheWord { get; private set; }
        public string DragTheFirstLetters { get; private set; }
        public string DragTheFirstLettersOfTheWord { get; private set; }
        public string DragTheLastLetterOrLetters { get; private set; }
        public string DragTheLastLetterOrLettersOfTheWord { get; private set; }
        public string DragTheLastLetters { get; private set; }
        public string DragTheLastLettersOfTheWord { get; private set; }
        public string DragTheLetterOrLetters { get; private set; }
        public string DragTheLetterOrLettersInOrderToBuildTheWord { get; private set; }
        public string LetsPracticeThatWordAgainLater { get; private set; }
        public string TheFirstLettersAre { get; private set; }
        public string TheLastLettersAre { get; private set; }
        /// <summary>
        /// From here to the end of the list, names use a single leading capital. Binding to the
        /// constructor is by position only, so this casing has no effect on which value lands
        /// where.
        /// </summary>
        public string Dragthesliderandblendthelettersoutloud { get; private set; }
        public string Letscheckouranswer { get; private set; }
        public string Narratorwordemphasizedformat { get; private set; }
        public string Wegotit { get; private set; }
        public string Whatsthewordleading { get; private set; }
        public string Dragthesliderthisway { get; private set; }
        public string Dragthesliderandblendoutloudtocheckyouranswer { get; private set; }
        public string Narratorwordformat { get; private set; }
        public string Alettertileismissing { get; private set; }
        public string Whatisthefirstletterorlettersintheword { get; private set; }
        public string Dragthemtothefirstspot { get; private set; }
        public string Dragthemtothelastspot { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the 116 keys in exactly the order the properties are declared, with the Congrats
        /// array at position 30 among them, and assigns each one unchecked. Nearly all parameters
        /// are strings, so a swapped or shifted pair still compiles and only surfaces when the
        /// wrong line plays; named arguments at the call site make each binding explicit.
        /// </summary>
        public NarratorVoKeys(string dragThatLetterIntoTheBox, string dragTheFirstLetterOfTheWord, string dragTheLastLetterOfTheWord, string dragTheSliderToBlendTheSoundsOfTheLetter, string fillInAllTheNestsBeforeTimesUpToWinTheGame, string findTheWord, string heyBird, string ifYouThinkTheseLettersMakeTheWord, string ifYouThinkThisIsTheWord, string letsSoundItOut, string listenToTheSoundsInThisWord, string tapHere, string tapTheCheckmark, string thatDoesntSoundRight, string thatsAlmostRight, string theBirdWantsTheWord, string theBirdsGotTheWordAlt, string theBirdsGotTheWord, string whatsTheWord, string whatsTheFirstLetterInTheWord, string whatsTheLastLetterInTheWord, string windTheClockForANewWord, string windUpTheClockToGetStarted, string buildTheWord, string dragTheMiddleLetterOfTheWord, string thatsRight, string timeToPlayWordBird, string toTheBox, string youveEarnedThisWord, string[] congrats, string andWonTheGame, string aLetterIsMissingNoticing, string aLetterIsMissingShocked, string buildTheWordAlt, string dragItToTheBox, string dragItToTheFirstSpot, string dragItToTheLastSpot, string dragItToTheMiddleSpot, string dragTheLettersInOrderToBuildTheWord, string dragTheLettersThatStand, string dragThisWordToTheBox, string fillAllTheNestsWithWordsYouMake, string findTheWordsTheBirdWants, string here, string isTheFirstLetterInTheWord, string isTheLastLetterInTheWord, string isTheMiddleLetterInTheWord, string letsTryThatAgainLater, string letsTryThisWordAgainLater, string noWords, string nowYouHave, string thatsIt, string thatsTheFirstSoundInTheWord, string thatsTheLastSoundInTheWord, string thatsTheMiddleSoundInTheWord, string thatsTheWord, string theFirstLetterIs, string theLastLetterIs, string theMiddleLetterIs, string thisTimeReadAllTheWords, string timeToBuildTheWholeWord, string whenIBlendTheLettersIGet, string windUpTheClockLikeThis, string youCanBuildTheWholeWord, string youFilledInAllTheNests, string youveEarnedAWordForYourTree, string youveEarnedABonusWord, string youveEarnedABonus, string youveEarnedAllTheWords, string wordEmphasizedAllFormat, string dragLetterXFormat, string xWordsFormat, string goodTry, string butYouDidntWinThisTime, string keepPracticingYoullGetBetter, string listen, string welcomeBack, string theseLettersMakeTheWord, string letsCheckToSeeIfTheseLettersMakeTheWord, string dragTheSliderUnderTheLettersAndBlendTheirSoundsAsYouGo, string dragHere, string letsMakeWordsForTheBird, string readyToPlay, string tapHereToGetStarted, string youGotIt, string dragTheLetters, string dragTheLettersAlt, string whatsTheMiddleLetterInTheWord, string thatsItAlt, string areTheFirstLettersInTheWord, string areTheLastLettersInTheWord, string dragTheFirstLetterOrLetters, string dragTheFirstLetterOrLettersOfTheWord, string dragTheFirstLetters, string dragTheFirstLettersOfTheWord, string dragTheLastLetterOrLetters, string dragTheLastLetterOrLettersOfTheWord, string dragTheLastLetters, string dragTheLastLettersOfTheWord, string dragTheLetterOrLetters, string dragTheLetterOrLettersInOrderToBuildTheWord, string letsPracticeThatWordAgainLater, string theFirstLettersAre, string theLastLettersAre, string dragthesliderandblendthelettersoutloud, string letscheckouranswer, string narratorwordemphasizedformat, string wegotit, string whatsthewordleading, string dragthesliderthisway, string dragthesliderandblendoutloudtocheckyouranswer, string narratorwordformat, string alettertileismissing, string whatisthefirstletterorlettersintheword, string dragthemtothefirstspot, string dragthemtothelastspot)
        {
            // Assignments mirror the parameter list one for one. A property with no assignment
            // here would stay null for the life of the object, because its setter is private.
            this.DragThatLetterIntoTheBox = dragThatLetterIntoTheBox;
            this.DragTheFirstLetterOfTheWord = dragTheFirstLetterOfTheWord;
            this.DragTheLastLetterOfTheWord = dragTheLastLetterOfTheWord;
            this.DragTheSliderToBlendTheSoundsOfTheLetter = dragTheSliderToBlendTheSoundsOfTheLetter;
            this.FillInAllTheNestsBeforeTimesUpToWinTheGame = fillInAllTheNestsBeforeTimesUpToWinTheGame;
            this.FindTheWord = findTheWord;
            this.HeyBird = heyBird;
            this.IfYouThinkTheseLettersMakeTheWord = ifYouThinkTheseLettersMakeTheWord;
            this.IfYouThinkThisIsTheWord = ifYouThinkThisIsTheWord;
            this.LetsSoundItOut = letsSoundItOut;
            this.ListenToTheSoundsInThisWord = listenToTheSoundsInThisWord;
            this.TapHere = tapHere;
            this.TapTheCheckmark = tapTheCheckmark;
            this.ThatDoesntSoundRight = thatDoesntSoundRight;
            this.ThatsAlmostRight = thatsAlmostRight;
            this.TheBirdWantsTheWord = theBirdWantsTheWord;
            this.TheBirdsGotTheWordAlt = theBirdsGotTheWordAlt;
            this.TheBirdsGotTheWord = theBirdsGotTheWord;
            this.WhatsTheWord = whatsTheWord;
            this.WhatsTheFirstLetterInTheWord = whatsTheFirstLetterInTheWord;
            this.WhatsTheLastLetterInTheWord = whatsTheLastLetterInTheWord;
            this.WindTheClockForANewWord = windTheClockForANewWord;
            this.WindUpTheClockToGetStarted = windUpTheClockToGetStarted;
            this.BuildTheWord = buildTheWord;
            this.DragTheMiddleLetterOfTheWord = dragTheMiddleLetterOfTheWord;
            this.ThatsRight = thatsRight;
            this.TimeToPlayWordBird = timeToPlayWordBird;
            this.ToTheBox = toTheBox;
            this.YouveEarnedThisWord = youveEarnedThisWord;
            // Stores the caller's array reference directly, not a copy, so this object and the
            // caller share one array.
            this.Congrats = congrats;
            this.AndWonTheGame = andWonTheGame;
            this.ALetterIsMissingNoticing = aLetterIsMissingNoticing;
            this.ALetterIsMissingShocked = aLetterIsMissingShocked;
            this.BuildTheWordAlt = buildTheWordAlt;
            this.DragItToTheBox = dragItToTheBox;
            this.DragItToTheFirstSpot = dragItToTheFirstSpot;
            this.DragItToTheLastSpot = dragItToTheLastSpot;
            this.DragItToTheMiddleSpot = dragItToTheMiddleSpot;
            this.DragTheLettersInOrderToBuildTheWord = dragTheLettersInOrderToBuildTheWord;
            this.DragTheLettersThatStand = dragTheLettersThatStand;
            this.DragThisWordToTheBox = dragThisWordToTheBox;
            this.FillAllTheNestsWithWordsYouMake = fillAllTheNestsWithWordsYouMake;
            this.FindTheWordsTheBirdWants = findTheWordsTheBirdWants;
            this.Here = here;
            this.IsTheFirstLetterInTheWord = isTheFirstLetterInTheWord;
            this.IsTheLastLetterInTheWord = isTheLastLetterInTheWord;
            this.IsTheMiddleLetterInTheWord = isTheMiddleLetterInTheWord;
            this.LetsTryThatAgainLater = letsTryThatAgainLater;
            this.LetsTryThisWordAgainLater = letsTryThisWordAgainLater;
            this.NoWords = noWords;
            this.NowYouHave = nowYouHave;
            this.ThatsIt = thatsIt;
            this.ThatsTheFirstSoundInTheWord = thatsTheFirstSoundInTheWord;
            this.ThatsTheLastSoundInTheWord = thatsTheLastSoundInTheWord;
            this.ThatsTheMiddleSoundInTheWord = thatsTheMiddleSoundInTheWord;
            this.ThatsTheWord = thatsTheWord;
            this.TheFirstLetterIs = theFirstLetterIs;
            this.TheLastLetterIs = theLastLetterIs;
            this.TheMiddleLetterIs = theMiddleLetterIs;
            this.ThisTimeReadAllTheWords = thisTimeReadAllTheWords;
            this.TimeToBuildTheWholeWord = timeToBuildTheWholeWord;
            this.WhenIBlendTheLettersIGet = whenIBlendTheLettersIGet;
            this.WindUpTheClockLikeThis = windUpTheClockLikeThis;
            this.YouCanBuildTheWholeWord = youCanBuildTheWholeWord;
            this.YouFilledInAllTheNests = youFilledInAllTheNests;
            this.YouveEarnedAWordForYourTree = youveEarnedAWordForYourTree;
            this.YouveEarnedABonusWord = youveEarnedABonusWord;
            this.YouveEarnedABonus = youveEarnedABonus;
            this.YouveEarnedAllTheWords = youveEarnedAllTheWords;
            this.WordEmphasizedAllFormat = wordEmphasizedAllFormat;
            this.DragLetterXFormat = dragLetterXFormat;
            this.XWordsFormat = xWordsFormat;
            this.GoodTry = goodTry;
            this.ButYouDidntWinThisTime = butYouDidntWinThisTime;
            this.KeepPracticingYoullGetBetter = keepPracticingYoullGetBetter;
            this.Listen = listen;
            this.WelcomeBack = welcomeBack;
            this.TheseLettersMakeTheWord = theseLettersMakeTheWord;
            this.LetsCheckToSeeIfTheseLettersMakeTheWord = letsCheckToSeeIfTheseLettersMakeTheWord;
            this.DragTheSliderUnderTheLettersAndBlendTheirSoundsAsYouGo = dragTheSliderUnderTheLettersAndBlendTheirSoundsAsYouGo;
            this.DragHere = dragHere;
            this.LetsMakeWordsForTheBird = letsMakeWordsForTheBird;
            this.ReadyToPlay = readyToPlay;
            this.TapHereToGetStarted = tapHereToGetStarted;
            this.YouGotIt = youGotIt;
            this.DragTheLetters = dragTheLetters;
            this.DragTheLettersAlt = dragTheLettersAlt;
            this.WhatsTheMiddleLetterInTheWord = whatsTheMiddleLetterInTheWord;
            this.ThatsItAlt = thatsItAlt;
            this.AreTheFirstLettersInTheWord = areTheFirstLettersInTheWord;
            this.AreTheLastLettersInTheWord = areTheLastLettersInTheWord;
            this.DragTheFirstLetterOrLetters = dragTheFirstLetterOrLetters;
            this.DragTheFirstLetterOrLettersOfTheWord = dragTheFirstLetterOrLettersOfTheWord;
            this.DragTheFirstLetters = dragTheFirstLetters;
            this.DragTheFirstLettersOfTheWord = dragTheFirstLettersOfTheWord;
            this.DragTheLastLetterOrLetters = dragTheLastLetterOrLetters;
            this.DragTheLastLetterOrLettersOfTheWord = dragTheLastLetterOrLettersOfTheWord;
            this.DragTheLastLetters = dragTheLastLetters;
            this.DragTheLastLettersOfTheWord = dragTheLastLettersOfTheWord;
            this.DragTheLetterOrLetters = dragTheLetterOrLetters;
            this.DragTheLetterOrLettersInOrderToBuildTheWord = dragTheLetterOrLettersInOrderToBuildTheWord;
            this.LetsPracticeThatWordAgainLater = letsPracticeThatWordAgainLater;
            this.TheFirstLettersAre = theFirstLettersAre;
            this.TheLastLettersAre = theLastLettersAre;
            this.Dragthesliderandblendthelettersoutloud = dragthesliderandblendthelettersoutloud;
            this.Letscheckouranswer = letscheckouranswer;
            this.Narratorwordemphasizedformat = narratorwordemphasizedformat;
            this.Wegotit = wegotit;
            this.Whatsthewordleading = whatsthewordleading;
            this.Dragthesliderthisway = dragthesliderthisway;
            this.Dragthesliderandblendoutloudtocheckyouranswer = dragthesliderandblendoutloudtocheckyouranswer;
            this.Narratorwordformat = narratorwordformat;
            this.Alettertileismissing = alettertileismissing;
            this.Whatisthefirstletterorlettersintheword = whatisthefirstletterorlettersintheword;
            this.Dragthemtothefirstspot = dragthemtothefirstspot;
            this.Dragthemtothelastspot = dragthemtothelastspot;
        }
        #endregion
    }

    /// <summary>
    /// Carries the sound-effect keys, BackgroundMusic included, as read-only strings with the same
    /// construct-once pattern as the narrator keys.
    /// </summary>
    internal class SfxKeys
    {
        #region Properties

        public string CorrectAnswerBellAlt { get; private set; }
        public string CorrectAnswerBell { get; private set; }
        public string Poof { get; private set; }
        public string Dong { get; private set; }
        public string DoorOpen { get; private set; }
        public string Tick { get; private set; }
        public string Tock { get; private set; }
        public string TileGasp { get; private set; }
        public string Wrong { get; private set; }
        public string TileClick { get; private set; }
        public string ButtonClick { get; private set; }
        public string TilesSeparate { get; private set; }
        public string GroupGiggle { get; private set; }
        public string BirdSwoop { get; private set; }
        public string GroupFail { get; private set; }
        public string GroupYay { get; private set; }
        public string SingleFail { get; private set; }
        public string TileLand { get; private set; }
        public string TileMovement { get; private set; }
        /// <summary>
        /// TickAlt and TockAlt are separate keys from Tick and Tock; each of the four is filled
        /// from its own constructor argument.
        /// </summary>
        public string TickAlt { get; private set; }
        public string TockAlt { get; private set; }
        public string DongLight { get; private set; }
        public string TileSlide { get; private set; }
        public string ChickeeEggClose { get; private set; }
        public string ChickeeEggOpen { get; private set; }
        public string TileFlip { get; private set; }
        public string SingleYay { get; private set; }
        public string CuckooClock { get; private set; }
        public string CuckooSpring { get; private set; }
        public string CaTransition { get; private set; }
        public string GroupAww { get; private set; }
        public string BinLand { get; private set; }
        public string BinHop { get; private set; }
        public string SingleLaugh { get; private set; }
        public string TileEntrance { get; private set; }
        public string TileDance { get; private set; }
        /// <summary>
        /// BackgroundMusic is the last constructor parameter as well as the last property, so it is
        /// unaffected by the ordering difference described on the constructor.
        /// </summary>
        public string BackgroundMusic { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The parameter order here differs from the property order in one place: tileDance comes
        /// before tileEntrance, while TileEntrance is declared before TileDance. Callers must
        /// follow this parameter list, not the property list; passing the two in declaration order
        /// would silently exchange those two keys.
        /// </summary>
        public SfxKeys(string correctAnswerBellAlt, string correctAnswerBell, string poof, string dong, string doorOpen, string tick, string tock, string tileGasp, string wrong, string tileClick, string buttonClick, string tilesSeparate, string groupGiggle, string birdSwoop, string groupFail, string groupYay, string singleFail, string tileLand, string tileMovement, string tickAlt, string tockAlt, string dongLight, string tileSlide, string chickeeEggClose, string chickeeEggOpen, string tileFlip, string singleYay, string cuckooClock, string cuckooSpring, string caTransition, string groupAww, string binLand, string binHop, string singleLaugh, string tileDance, string tileEntrance, string backgroundMusic)
        {
            this.CorrectAnswerBellAlt = correctAnswerBellAlt;
            this.CorrectAnswerBell = correctAnswerBell;
            this.Poof = poof;
            this.Dong = dong;
            this.DoorOpen = doorOpen;
            this.Tick = tick;
            this.Tock = tock;
            this.TileGasp = tileGasp;
            this.Wrong = wrong;
            this.TileClick = tileClick;
            this.ButtonClick = buttonClick;
            this.TilesSeparate = tilesSeparate;
            this.GroupGiggle = groupGiggle;
            this.BirdSwoop = birdSwoop;
            this.GroupFail = groupFail;
            this.GroupYay = groupYay;
            this.SingleFail = singleFail;
            this.TileLand = tileLand;
            this.TileMovement = tileMovement;
            this.TickAlt = tickAlt;
            this.TockAlt = tockAlt;
            this.DongLight = dongLight;
            this.TileSlide = tileSlide;
            this.ChickeeEggClose = chickeeEggClose;
            this.ChickeeEggOpen = chickeeEggOpen;
            this.TileFlip = tileFlip;
            this.SingleYay = singleYay;
            this.CuckooClock = cuckooClock;
            this.CuckooSpring = cuckooSpring;
            this.CaTransition = caTransition;
            this.GroupAww = groupAww;
            this.BinLand = binLand;
            this.BinHop = binHop;
            this.SingleLaugh = singleLaugh;
            // Assigned by name, so the dance/entrance ordering difference in the parameters does
            // not affect which property gets which value.
            this.TileDance = tileDance;
            this.TileEntrance = tileEntrance;
            this.BackgroundMusic = backgroundMusic;
        }
        #endregion
    }


    /// <summary>
    /// Three phoneme format keys held side by side: a plain one, an elongated one and an elongated
    /// nasalized one. This class only stores them; whatever fills them in lives elsewhere.
    /// </summary>
    internal class PhonemeKeys
    {
        #region Properties

        public string PhonemeFormat { get; private set; }
        public string PhonemeElongatedFormat { get; private set; }
        public string PhonemeElongatedNasalizedFormat { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Positional, all strings, in declaration order; swapping the two elongated formats
        /// compiles without complaint.
        /// </summary>
        public PhonemeKeys(string phonemeFormat, string phonemeElongatedFormat, string phonemeElongatedNasalizedFormat)
        {
            this.PhonemeFormat = phonemeFormat;
            this.PhonemeElongatedFormat = phonemeElongatedFormat;
            this.PhonemeElongatedNasalizedFormat = phonemeElongatedNasalizedFormat;
        }
        #endregion
    }

    /// <summary>
    /// Carries the Chickee line keys, plus one integer setting, WordBirdMaxLines, that travels with
    /// them.
    /// </summary>
    internal class ChickeeKeys
    {

        #region Properties
        /// <summary>
        /// WordFormat and WordEmphasizedFormat are separate keys from TileKeys.WordFormat and the
        /// narrator's format keys, even where the names match.
        /// </summary>
        public string WordFormat { get; private set; }
        public string WordEmphasizedFormat { get; private set; }
        public string Ununh { get; private set; }
        public string Alright { get; private set; }
        public string Awesome { get; private set; }
        public string Bonus { get; private set; }
        public string LetsPlay { get; private set; }
        public string Mmhmmm { get; private set; }
        public string Nope { get; private set; }
        public string Ok { get; private set; }
        public string Uhhunh { get; private set; }
        public string WannaPlay { get; private set; }
        public string WordBirdFormat { get; private set; }
        /// <summary>
        /// The only non-string member of this class. It is stored without a range check, so zero or
        /// a negative number is kept exactly as passed.
        /// </summary>
        public int WordBirdMaxLines { get; private set; }
        public string Yeah { get; private set; }
        public string AwesomeAlt { get; private set; }
        public string AlrightAlt { get; private set; }
        public string NopeAlt { get; private set; }
        public string Word { get; private set; }
        public string WordAlt { get; private set; }
        public string OhYeahAlt { get; private set; }
        public string Yes { get; private set; }
        public string Nice { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Parameters follow declaration order. The int at position 14 is the only spot where a
        /// misplaced string argument fails to compile; anywhere else, a shift among the 22 string
        /// parameters compiles and binds keys to the wrong properties.
        /// </summary>
        public ChickeeKeys(string wordFormat, string wordEmphasizedFormat, string ununh, string alright, string awesome, string bonus, string letsPlay, string mmhmmm, string nope, string ok, string uhhunh, string wannaPlay, string wordBirdFormat, int wordBirdMaxLines, string yeah, string awesomeAlt, string alrightAlt, string nopeAlt, string word, string wordAlt, string ohYeahAlt, string yes, string nice)
        {
            this.WordFormat = wordFormat;
            this.WordEmphasizedFormat = wordEmphasizedFormat;
            this.Ununh = ununh;
            this.Alright = alright;
            this.Awesome = awesome;
            this.Bonus = bonus;
            this.LetsPlay = letsPlay;
            this.Mmhmmm = mmhmmm;
            this.Nope = nope;
            this.Ok = ok;
            this.Uhhunh = uhhunh;
            this.WannaPlay = wannaPlay;
            this.WordBirdFormat = wordBirdFormat;
            this.WordBirdMaxLines = wordBirdMaxLines;
            this.Yeah = yeah;
            this.AwesomeAlt = awesomeAlt;
            this.AlrightAlt = alrightAlt;
            this.NopeAlt = nopeAlt;
            this.Word = word;
            this.WordAlt = wordAlt;
            this.OhYeahAlt = ohYeahAlt;
            this.Yes = yes;
            this.Nice = nice;
        }

        #endregion
    }

    /// <summary>
    /// Groups three word format keys used for tiles: partially elongated, plain and elongated.
    /// </summary>
    internal class TileKeys
    {
        #region Properties

        public string WordPartiallyElongatedFormat { get; private set; }
        public string WordFormat { get; private set; }
        /// <summary>
        /// The elongated format is declared last, after the plain WordFormat, and the constructor
        /// takes it in that same third position.
        /// </summary>
        public string Tilewordelongatedformat { get; private set; }

        #endregion

        #region Constructors
        /// <summary>
        /// All three parameters are strings in declaration order, so their order at the call site
        /// is the only thing that binds each value to its property.
        /// </summary>
        public TileKeys(string wordPartiallyElongatedFormat, string wordFormat, string tilewordelongatedformat)
        {
            this.WordPartiallyElongatedFormat = wordPartiallyElongatedFormat;
            this.WordFormat = wordFormat;
            this.Tilewordelongatedformat = tilewordelongatedformat;
        }
        #endregion
    }

    /// <summary>
    /// Holds two format keys for narrator letters: a normal one and an animal one.
    /// </summary>
    internal class NarratorLetterKeys
    {
        #region Properties
        public string NormalLetterFormat { get; private set; }
        public string AnimalFormat { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Normal format first, animal format second; both are strings, so swapping them compiles.
        /// </summary>
        public NarratorLetterKeys(string normalLetterFormat, string animalFormat)
        {
            this.NormalLetterFormat = normalLetterFormat;
            this.AnimalFormat = animalFormat;
        }
        #endregion
    }

    /// <summary>
    /// Holds the single chant format key, wrapped in its own class so it can be passed as a typed
    /// group like the other key sets.
    /// </summary>
    internal class NarratorChantKeys
    {
        #region Properties
        public string ChantFormat { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Stores the one argument unchecked, so a null chant format is kept as passed.
        /// </summary>
        public NarratorChantKeys(string chantFormat)
        {
            this.ChantFormat = chantFormat;
        }
        #endregion
    }


    /// <summary>
    /// Implements IGameplaySettings as a plain container. It holds one instance of each key class
    /// plus top-level values and has no behaviour of its own beyond construction.
    /// </summary>
    internal class BasicGameplaySettings : IGameplaySettings
    {

        #region Properties
        public string GameWorldDataName { get; private set; }
        public string LevelDataName { get; private set; }
        /// <summary>
        /// The constructor stores the reference it receives, so this array is shared with the
        /// caller, and null or empty is kept as passed.
        /// </summary>
        public string[] SoundBankKeys { get; private set; }
        /// <summary>
        /// The view path and the HelpingHandViewData object are independent values; nothing here
        /// checks that they belong together.
        /// </summary>
        public string HelpingHandViewPath { get; private set; }
        public HelpingHandViewData HelpingHandViewData { get; private set; }
        public string LevelName { get; private set; }
        public NarratorVoKeys NarratorVoKeys { get; private set; }
        public SfxKeys SfxKeys { get; private set; }
        public ChickeeKeys ChickeeKeys { get; private set; }
        public PhonemeKeys PhonemeKeys { get; private set; }
        public TileKeys TileKeys { get; private set; }
        public NarratorLetterKeys NarratorLetterKeys { get; private set; }
        public NarratorChantKeys NarratorChantKeys { get; private set; }
        /// <summary>
        /// An opaque string stored as given; this class attaches no meaning to it.
        /// </summary>
        public string CoreGameCoroutineTag { get; private set; }
        /// <summary>
        /// Stored without validation, so zero or a negative count is kept as passed.
        /// </summary>
        public int TotalAmountOfNests { get; private set; }
        /// <summary>
        /// An integer stored as given, with no range applied here.
        /// </summary>
        public int Module { get; private set; }
        #endregion


        #region Constructors
        /// <summary>
        /// Parameter order differs from property order. coreGameCoroutineTag, totalAmountOfNests
        /// and module come right after narratorLetterKeys, and narratorChantKeys is last, even
        /// though NarratorChantKeys is declared before CoreGameCoroutineTag. totalAmountOfNests and
        /// module are adjacent ints, so passing 3 and 1 in swapped order compiles and yields Module
        /// 3 with TotalAmountOfNests 1.
        /// </summary>
        public BasicGameplaySettings(string gameWorldDataName, string levelDataName, string[] soundBankKeys, string helpingHandViewPath, HelpingHandViewData helpingHandViewData, string levelName, NarratorVoKeys narratorVoKeys, SfxKeys sfxKeys, ChickeeKeys chickeeKeys, PhonemeKeys phonemeKeys, TileKeys tileKeys, NarratorLetterKeys narratorLetterKeys, string coreGameCoroutineTag, int totalAmountOfNests, int module, NarratorChantKeys narratorChantKeys)
        {
            // The first six assignments omit "this." and later ones use it; both forms write the
            // same auto-properties, so the difference has no effect.
            GameWorldDataName = gameWorldDataName;
            LevelDataName = levelDataName;
            SoundBankKeys = soundBankKeys;
            HelpingHandViewPath = helpingHandViewPath;
            HelpingHandViewData = helpingHandViewData;
            LevelName = levelName;
            this.NarratorVoKeys = narratorVoKeys;
            this.SfxKeys = sfxKeys;
            this.ChickeeKeys = chickeeKeys;
            this.PhonemeKeys = phonemeKeys;
            this.TileKeys = tileKeys;
            // Assignments run in a different order from the parameters. Each writes its own
            // property and none reads another, so the order of these lines does not change the
            // result.
            CoreGameCoroutineTag = coreGameCoroutineTag;
            this.NarratorLetterKeys = narratorLetterKeys;
            TotalAmountOfNests = totalAmountOfNests;
            this.NarratorChantKeys = narratorChantKeys;
            Module = module;
        }
        #endregion
    }
}
