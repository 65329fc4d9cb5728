/*
 * Holds three groups of string keys for sound effects, narrator voice-over lines and a phoneme
 * template, so other code can read each key by property instead of repeating literal strings. Each
 * class is filled exactly once by its constructor, and its getters then return those values
 * unchanged. None of the properties has a public setter and no member reassigns them after
 * construction, so an instance's keys are fixed once it exists. Nothing here checks, trims or
 * formats a value, so whatever the creating code passes in, including null or empty strings, is
 * what readers get. The three classes share no state and do not refer to one another.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay {
    //
    // Summary:
    //     The set of sound effects this game seeks to use.
    //
    // Remarks:
    //     This class is intended to help avoid typos when referencing sound effect keys
    //     in code.
    internal class SfxKeys
    {
        /// <summary>
        /// Like every property in this class, the setter is private and only the constructor calls
        /// it, so the value cannot change after construction; a reader that needs a different key
        /// set must build a new SfxKeys instance.
        /// </summary>
        public string CorrectAnswerBellAlt { get; private set; }

        public string CorrectAnswerBell { get; private set; }

        public string ButtonClick { get; private set; }

        /// <summary>
        /// BackgroundMusic and Bgmusic are separate properties filled from separate constructor
        /// arguments, so setting one has no effect on the other; code that reads one of them gets
        /// only the value passed for that one.
        /// </summary>
        public string BackgroundMusic { get; private set; }

        public string Blurtmovement { get; private set; }

        public string Blurtchorusemotegasp { get; private set; }

        public string Blurtchoruswee { get; private set; }

        public string Greenbutton { get; private set; }

        public string Slimetimechimehitding { get; private set; }

        public string Slimetimechimelightshow { get; private set; }

        public string Slimetimeflipperlift { get; private set; }

        public string Slimetimetubelaunch { get; private set; }

        public string Blurtwee1 { get; private set; }

        public string Blurtwee2 { get; private set; }

        public string Blurtwee3 { get; private set; }

        public string Blurtemoteamazed { get; private set; }

        public string Blurtsholdhands2 { get; private set; }

        public string Blurtsholdhands3 { get; private set; }

        public string Allsunbeamsflash { get; private set; }

        public string Allsunbeamsflash2 { get; private set; }

        public string Blurtflyoffwa { get; private set; }

        public string Blurtgasp { get; private set; }

        public string Blurtreaction { get; private set; }

        public string Blurtshake { get; private set; }

        public string Chimehit { get; private set; }

        public string Flipper { get; private set; }

        public string Launchbullseyeimpact { get; private set; }

        public string Blurtscheerinair { get; private set; }

        public string Blurtslaughafterchime { get; private set; }

        public string Blurtslaunched { get; private set; }

        public string Slimeblurtflyoffwa { get; private set; }

        public string Blurtswoahh { get; private set; }

        public string Swiveldoor { get; private set; }

        /// <summary>
        /// This is not connected to NarratorVoKeys.Sunbeamformat; the two classes each store their
        /// own value, so changing the sound-effect template leaves the voice-over template as it
        /// was.
        /// </summary>
        public string Sunbeamformat { get; private set; }

        /// <summary>
        /// It is stored exactly as passed, like Sunbeamformat above; no placeholder substitution
        /// happens in this class, so any formatting is left to the code that reads it.
        /// </summary>
        public string Sunbeamaltformat { get; private set; }

        public string Slimedrop { get; private set; }

        public string Bitsygiggle { get; private set; }

        public string Tada { get; private set; }

        public string Bgmusic { get; private set; }

        public string Slimeoutoftube { get; private set; }

        public string Outrobitsyslime { get; private set; }

        /// <summary>
        /// All 41 parameters are strings and are listed in the same order as the properties above,
        /// so a positional call that swaps two arguments still compiles and silently stores each
        /// key under the wrong property; named arguments avoid this. No argument is checked, so
        /// null or empty values are kept and only show up when a reader uses the key.
        /// </summary>
        public SfxKeys(string correctAnswerBellAlt, string correctAnswerBell, string buttonClick, string backgroundMusic, string blurtmovement, string blurtchorusemotegasp, string blurtchoruswee, string greenbutton, string slimetimechimehitding, string slimetimechimelightshow, string slimetimeflipperlift, string slimetimetubelaunch, string blurtwee1, string blurtwee2, string blurtwee3, string blurtemoteamazed, string blurtsholdhands2, string blurtsholdhands3, string allsunbeamsflash, string allsunbeamsflash2, string blurtflyoffwa, string blurtgasp, string blurtreaction, string blurtshake, string chimehit, string flipper, string launchbullseyeimpact, string blurtscheerinair, string blurtslaughafterchime, string blurtslaunched, string slimeblurtflyoffwa, string blurtswoahh, string swiveldoor, string sunbeamformat, string sunbeamaltformat, string slimedrop, string bitsygiggle, string tada, string bgmusic, string slimeoutoftube, string outrobitsyslime)
        {
            // Each line copies one parameter into the property of the same name, and the order of
            // these assignments does not matter because none reads another property.
            CorrectAnswerBellAlt = correctAnswerBellAlt;
            CorrectAnswerBell = correctAnswerBell;
            ButtonClick = buttonClick;
            BackgroundMusic = backgroundMusic;
            Blurtmovement = blurtmovement;
            Blurtchorusemotegasp = blurtchorusemotegasp;
            Blurtchoruswee = blurtchoruswee;
            Greenbutton = greenbutton;
            Slimetimechimehitding = slimetimechimehitding;
            Slimetimechimelightshow = slimetimechimelightshow;
            Slimetimeflipperlift = slimetimeflipperlift;
            Slimetimetubelaunch = slimetimetubelaunch;
            Blurtwee1 = blurtwee1;
            Blurtwee2 = blurtwee2;
            Blurtwee3 = blurtwee3;
            Blurtemoteamazed = blurtemoteamazed;
            Blurtsholdhands2 = blurtsholdhands2;
            Blurtsholdhands3 = blurtsholdhands3;
            Allsunbeamsflash = allsunbeamsflash;
            Allsunbeamsflash2 = allsunbeamsflash2;
            Blurtflyoffwa = blurtflyoffwa;
            Blurtgasp = blurtgasp;
            Blurtreaction = blurtreaction;
            Blurtshake = blurtshake;
            Chimehit = chimehit;
            Flipper = flipper;
            Launchbullseyeimpact = launchbullseyeimpact;
            Blurtscheerinair = blurtscheerinair;
            Blurtslaughafterchime = blurtslaughafterchime;
            Blurtslaunched = blurtslaunched;
            Slimeblurtflyoffwa = slimeblurtflyoffwa;
            Blurtswoahh = blurtswoahh;
            Swiveldoor = swiveldoor;
            Sunbeamformat = sunbeamformat;
            Sunbeamaltformat = sunbeamaltformat;
            Slimedrop = slimedrop;
            Bitsygiggle = bitsygiggle;
            Tada = tada;
            Bgmusic = bgmusic;
            Slimeoutoftube = slimeoutoftube;
            // Once this last assignment runs, every property holds its constructor argument, and
            // no code in the class changes them afterwards.
            Outrobitsyslime = outrobitsyslime;
        }
    }
    //
    // Summary:
    //     The set of Narrator VO that this game seeks to use.
    //
    // Remarks:
    //     This class is intended to help avoid typos when referencing narrator VO keys
    //     in code.
    internal class NarratorVoKeys
    {
        /// <summary>
        /// Only Congrats in this class holds more than one key, and it keeps the very array the
        /// caller passed rather than a copy, so changing that array's elements later is visible
        /// through this property; the private setter stops only reassignment of the array itself,
        /// not changes to its elements. A null or empty array is stored as given, so readers that
        /// index it must handle those cases.
        /// </summary>
        public string[] Congrats { get; private set; }

        /// <summary>
        /// Moonbeamformat and Sunbeamformat are separate keys filled from separate arguments, so a
        /// game set up for one variant can leave the other unused without either affecting the
        /// other.
        /// </summary>
        public string Moonbeamformat { get; private set; }

        public string Sunbeamformat { get; private set; }

        public string And { get; private set; }

        public string Andabonuschime { get; private set; }

        public string Bonuschime { get; private set; }

        public string But { get; private set; }

        public string Doesntendwiththesamesounds { get; private set; }

        public string Doesntrhyme { get; private set; }

        public string Doesntstartwiththesamesound { get; private set; }

        public string Doesitrhyme { get; private set; }

        public string Dothesewordsallendwiththesamesound { get; private set; }

        public string Dothesewordsallendwiththesamesounds { get; private set; }

        public string Dothesewordsendwiththesamesounds { get; private set; }

        public string Dotheyendwiththesamesound { get; private set; }

        public string Dotheyendwiththesamesounds { get; private set; }

        public string Dotheyrhyme { get; private set; }

        public string Dotheystartwiththesamesound { get; private set; }

        /// <summary>
        /// Keys whose names end in alt, such as this one, are independent properties with their own
        /// constructor arguments; nothing here chooses between a key and its alt form, so that
        /// choice belongs to the code that reads them.
        /// </summary>
        public string Dotheystartwiththesamesoundalt { get; private set; }

        public string Dragthetwowordsthatrhymetotheflipper { get; private set; }

        public string Dragthetwowordsthatstartwiththesamesoundtotheflipper { get; private set; }

        public string Dragthewordsthatrhymetotheirflippers { get; private set; }

        public string Dragthewordsthatstartwiththesamesoundtotheirflippers { get; private set; }

        public string Dragthewordthatdoesntrhymehere { get; private set; }

        public string Dragthewordthatdoesntrhymetotheslime { get; private set; }

        public string Dragthiswordhere { get; private set; }

        public string Dragthiswordtotheflipper { get; private set; }

        public string Endswithdifferentsounds { get; private set; }

        public string Everytimeyougetachimeyouearnamoonbeam { get; private set; }

        public string Everytimeyougetachimeyouearnasunbeam { get; private set; }

        public string Findthewordsthatrhymetheveryfirsttime { get; private set; }

        public string Hidoesntendwiththesamesoundasgoandtoe { get; private set; }

        public string Hmmmm { get; private set; }

        public string Ifyouthinkallthesewordsrhymetapthecheckmark { get; private set; }

        public string Ifyouthinkthesewordsrhyme { get; private set; }

        public string Ifyouthinkthiswordoesntrhymetapthecheckmark { get; private set; }

        public string Letsslimethiswordanothertime { get; private set; }

        public string Letskeepgoing { get; private set; }

        public string Letskeeprhyming { get; private set; }

        public string Letsplayslimeorchime { get; private set; }

        public string Letsrhymewithnewwords { get; private set; }

        public string Letstrytheseagain { get; private set; }

        public string Lightupallthemoonbeamstowinthegame { get; private set; }

        public string Lightupallthesunbeamstowinthegame { get; private set; }

        public string Listen { get; private set; }

        public string Listenalt { get; private set; }

        public string Listentotheendingsoundswhisper { get; private set; }

        public string No { get; private set; }

        public string Nomoonbeams { get; private set; }

        public string Nosunbeams { get; private set; }

        public string Orsetupforslime { get; private set; }

        public string Orshouldweslime { get; private set; }

        public string Samestartingsound { get; private set; }

        /// <summary>
        /// Slipperslimetime, Slipperyslimetimealt and Slipperslimetimealt2 are three separate
        /// values set from three separate arguments, so adding or removing one variant means
        /// changing both the property list and the constructor.
        /// </summary>
        public string Slipperslimetime { get; private set; }

        public string Slipperyslimetimealt { get; private set; }

        public string Slipintoslime { get; private set; }

        public string Sooooseeemsoar { get; private set; }

        public string Soitdoesntrhymeemphasized { get; private set; }

        public string Soitdoesntrhyme { get; private set; }

        public string Sotheydontrhyme { get; private set; }

        public string Sotheydontrhymeeither { get; private set; }

        public string Sotheyrhyme { get; private set; }

        public string Sotheyrhymeaffirming { get; private set; }

        public string Sotheyrhymebackup { get; private set; }

        public string Sotheyrhymepitchy { get; private set; }

        public string Taponeachblurttocheck { get; private set; }

        public string Tapthecheckmark { get; private set; }

        public string Taptheknobtogetstarted { get; private set; }

        public string Taptheknobtolaunchtheblurts { get; private set; }

        public string Thatsarhyme { get; private set; }

        public string Theseblurtseachsayaword { get; private set; }

        public string Theseendwithdifferentsounds { get; private set; }

        public string Thesewordsbothstartwiththesamesound { get; private set; }

        public string Thesewordsbothstartwiththesamesoundalt { get; private set; }

        public string Theyallendwiththesamesounds { get; private set; }

        public string Theydoendwiththesamesound { get; private set; }

        public string Theydoendwiththesamesounds { get; private set; }

        public string Theydorhyme { get; private set; }

        public string Theyendwiththedifferentsounds { get; private set; }

        public string Theyendwiththesamesoundssotheyrhyme { get; private set; }

        public string Theyrhyme { get; private set; }

        public string Theyrhymeemphasized { get; private set; }

        public string Theystartwithdifferentsounds { get; private set; }

        public string Theystartwiththesamesound { get; private set; }

        public string Theoneswhorhymeearnyouachime { get; private set; }

        public string Thistimefindthetwowordsthatrhymeandtheoneyoushouldslime { get; private set; }

        public string Thistimefindtwosetsofrhymingwords { get; private set; }

        public string Timefortakeoff { get; private set; }

        public string Timeforachime { get; private set; }

        public string Timeforslime { get; private set; }

        public string Tryagain { get; private set; }

        public string Trytofindallthewordsthatrhymetheveryfirsttime { get; private set; }

        public string Trytogettherhymetheveryfirsttime { get; private set; }

        public string Youearnedyourfirstmoonbeam { get; private set; }

        public string Youearnedyourfirstsunbeam { get; private set; }

        public string Yougotachime { get; private set; }

        public string Yougotachimealt { get; private set; }

        public string Yougotanotherchime { get; private set; }

        public string Youlitupallthemoonbeams { get; private set; }

        public string Youlitupallthesunbeams { get; private set; }

        public string Greatjob { get; private set; }

        public string Sotheyrhymealt { get; private set; }

        public string Andslime { get; private set; }

        public string Doesnotrhyme { get; private set; }

        /// <summary>
        /// Wordformat is stored exactly as passed with no substitution, so any placeholder in it
        /// stays unfilled until the reading code formats it.
        /// </summary>
        public string Wordformat { get; private set; }

        public string Tapheretogetstarted { get; private set; }

        public string Taphere { get; private set; }

        public string Keepgoing { get; private set; }

        public string Andthewordyoushouldslime { get; private set; }

        public string Andwonthegame { get; private set; }

        public string Keeppracticing { get; private set; }

        public string Goodtry { get; private set; }

        public string Butyoudidntwinthistime { get; private set; }

        public string Theyendwiththesamesounds { get; private set; }

        public string Dothesewordsstartwiththesamesound { get; private set; }

        public string Dragthewordthatdoesntstartwiththesamesoundtotheslimeseat { get; private set; }

        public string Dragthiswordtotheslimeseat { get; private set; }

        public string Findthewordsthatstartwiththesamesoundtheveryfirsttime { get; private set; }

        public string Ifyouthinkallthesewordsstartwiththesamesound { get; private set; }

        public string Ifyouthinkthesewordsstartwiththesamesound { get; private set; }

        public string Ifyouthinkthiswordstartswithadifferentsound { get; private set; }

        public string Letsplaywithnewwords { get; private set; }

        public string Listentothebeginningsoundswhisper { get; private set; }

        public string Slipperslimetimealt2 { get; private set; }

        public string Startswithadifferentsound { get; private set; }

        public string Thesewordsstartwithdifferentsoundsemphasized { get; private set; }

        public string Thesewordsstartwiththesamesound { get; private set; }

        public string Theyallstartwiththesamesound { get; private set; }

        public string Theydostartwiththesamesound { get; private set; }

        public string Theystartwiththesamesoundcomparisons { get; private set; }

        public string Theystartwiththesamesoundfast { get; private set; }

        public string Theystartwithdifferentsoundsalt { get; private set; }

        public string Thistimefindthetwowordsthatstartwiththesamesound { get; private set; }

        public string Vandoesntstartwiththesamesoundassayandsit { get; private set; }

        public string Ifyouthinkthisworddoesntrhymedragithere { get; private set; }

        public string Dragithere { get; private set; }

        public string Thistimefindtwosetsofwordsthatstartwiththesamesound { get; private set; }

        public string Listentothestartingsoundswhisper { get; private set; }

        /// <summary>
        /// The parameter order here does not follow the property order above: dragithere and
        /// thistimefindtwosetsofwordsthatstartwiththesamesound come first, then congrats, then
        /// andwonthegame, keeppracticing, goodtry and butyoudidntwinthistime, and only then
        /// moonbeamformat and the rest. Because almost every parameter is a string, a positional
        /// call written in property order still compiles while storing many keys under the wrong
        /// names, so a caller should match this list or use named arguments.
        /// </summary>
        public NarratorVoKeys(string dragithere, string thistimefindtwosetsofwordsthatstartwiththesamesound, string[] congrats, string andwonthegame, string keeppracticing, string goodtry, string butyoudidntwinthistime, string moonbeamformat, string sunbeamformat, string and, string andabonuschime, string bonuschime, string but, string doesntendwiththesamesounds, string doesntrhyme, string doesntstartwiththesamesound, string doesitrhyme, string dothesewordsallendwiththesamesound, string dothesewordsallendwiththesamesounds, string dothesewordsendwiththesamesounds, string dotheyendwiththesamesound, string dotheyendwiththesamesounds, string dotheyrhyme, string dotheystartwiththesamesound, string dotheystartwiththesamesoundalt, string dragthetwowordsthatrhymetotheflipper, string dragthetwowordsthatstartwiththesamesoundtotheflipper, string dragthewordsthatrhymetotheirflippers, string dragthewordsthatstartwiththesamesoundtotheirflippers, string dragthewordthatdoesntrhymehere, string dragthewordthatdoesntrhymetotheslime, string dragthiswordhere, string dragthiswordtotheflipper, string endswithdifferentsounds, string everytimeyougetachimeyouearnamoonbeam, string everytimeyougetachimeyouearnasunbeam, string findthewordsthatrhymetheveryfirsttime, string hidoesntendwiththesamesoundasgoandtoe, string hmmmm, string ifyouthinkallthesewordsrhymetapthecheckmark, string ifyouthinkthesewordsrhyme, string ifyouthinkthiswordoesntrhymetapthecheckmark, string letsslimethiswordanothertime, string letskeepgoing, string letskeeprhyming, string letsplayslimeorchime, string letsrhymewithnewwords, string letstrytheseagain, string lightupallthemoonbeamstowinthegame, string lightupallthesunbeamstowinthegame, string listen, string listenalt, string listentotheendingsoundswhisper, string no, string nomoonbeams, string nosunbeams, string orsetupforslime, string orshouldweslime, string samestartingsound, string slipperslimetime, string slipperyslimetimealt, string slipintoslime, string sooooseeemsoar, string soitdoesntrhymeemphasized, string soitdoesntrhyme, string sotheydontrhyme, string sotheydontrhymeeither, string sotheyrhyme, string sotheyrhymeaffirming, string sotheyrhymebackup, string sotheyrhymepitchy, string taponeachblurttocheck, string tapthecheckmark, string taptheknobtogetstarted, string taptheknobtolaunchtheblurts, string thatsarhyme, string theseblurtseachsayaword, string theseendwithdifferentsounds, string thesewordsbothstartwiththesamesound, string thesewordsbothstartwiththesamesoundalt, string theyallendwiththesamesounds, string theydoendwiththesamesound, string theydoendwiththesamesounds, string theydorhyme, string theyendwiththedifferentsounds, string theyendwiththesamesoundssotheyrhyme, string theyrhyme, string theyrhymeemphasized, string theystartwithdifferentsounds, string theystartwiththesamesound, string theoneswhorhymeearnyouachime, string thistimefindthetwowordsthatrhymeandtheoneyoushouldslime, string thistimefindtwosetsofrhymingwords, string timefortakeoff, string timeforachime, string timeforslime, string tryagain, string trytofindallthewordsthatrhymetheveryfirsttime, string trytogettherhymetheveryfirsttime, string youearnedyourfirstmoonbeam, string youearnedyourfirstsunbeam, string yougotachime, string yougotachimealt, string yougotanotherchime, string youlitupallthemoonbeams, string youlitupallthesunbeams, string greatjob, string sotheyrhymealt, string andslime, string doesnotrhyme, string wordformat, string tapheretogetstarted, string taphere, string keepgoing, string andthewordyoushouldslime, string andWonTheGame, string theyendwiththesamesounds, string dothesewordsstartwiththesamesound, string dragthewordthatdoesntstartwiththesamesoundtotheslimeseat, string dragthiswordtotheslimeseat, string findthewordsthatstartwiththesamesoundtheveryfirsttime, string ifyouthinkallthesewordsstartwiththesamesound, string ifyouthinkthesewordsstartwiththesamesound, string ifyouthinkthiswordstartswithadifferentsound, string letsplaywithnewwords, string listentothebeginningsoundswhisper, string slipperslimetimealt2, string startswithadifferentsound, string thesewordsstartwithdifferentsoundsemphasized, string thesewordsstartwiththesamesound, string theyallstartwiththesamesound, string theydostartwiththesamesound, string theystartwiththesamesoundcomparisons, string theystartwiththesamesoundfast, string theystartwithdifferentsoundsalt, string thistimefindthetwowordsthatstartwiththesamesound, string vandoesntstartwiththesamesoundassayandsit, string ifyouthinkthisworddoesntrhymedragithere, string listentothestartingsoundswhisper)
        {
            // The assignments run in property order rather than parameter order, which is why the
            // first two parameters are assigned near the end; a change to the parameter list has
            // to be matched here by name, not by position.
            Congrats = congrats;
            Moonbeamformat = moonbeamformat;
            Sunbeamformat = sunbeamformat;
            And = and;
            Andabonuschime = andabonuschime;
            Bonuschime = bonuschime;
            But = but;
            Doesntendwiththesamesounds = doesntendwiththesamesounds;
            Doesntrhyme = doesntrhyme;
            Doesntstartwiththesamesound = doesntstartwiththesamesound;
            Doesitrhyme = doesitrhyme;
            Dothesewordsallendwiththesamesound = dothesewordsallendwiththesamesound;
            Dothesewordsallendwiththesamesounds = dothesewordsallendwiththesamesounds;
            Dothesewordsendwiththesamesounds = dothesewordsendwiththesamesounds;
            Dotheyendwiththesamesound = dotheyendwiththesamesound;
            Dotheyendwiththesamesounds = dotheyendwiththesamesounds;
            Dotheyrhyme = dotheyrhyme;
            Dotheystartwiththesamesound = dotheystartwiththesamesound;
            Dotheystartwiththesamesoundalt = dotheystartwiththesamesoundalt;
            Dragthetwowordsthatrhymetotheflipper = dragthetwowordsthatrhymetotheflipper;
            Dragthetwowordsthatstartwiththesamesoundtotheflipper = dragthetwowordsthatstartwiththesamesoundtotheflipper;
            Dragthewordsthatrhymetotheirflippers = dragthewordsthatrhymetotheirflippers;
            Dragthewordsthatstartwiththesamesoundtotheirflippers = dragthewordsthatstartwiththesamesoundtotheirflippers;
            Dragthewordthatdoesntrhymehere = dragthewordthatdoesntrhymehere;
            Dragthewordthatdoesntrhymetotheslime = dragthewordthatdoesntrhymetotheslime;
            Dragthiswordhere = dragthiswordhere;
            Dragthiswordtotheflipper = dragthiswordtotheflipper;
            Endswithdifferentsounds = endswithdifferentsounds;
            Everytimeyougetachimeyouearnamoonbeam = everytimeyougetachimeyouearnamoonbeam;
            Everytimeyougetachimeyouearnasunbeam = everytimeyougetachimeyouearnasunbeam;
            Findthewordsthatrhymetheveryfirsttime = findthewordsthatrhymetheveryfirsttime;
            Hidoesntendwiththesamesoundasgoandtoe = hidoesntendwiththesamesoundasgoandtoe;
            Hmmmm = hmmmm;
            Ifyouthinkallthesewordsrhymetapthecheckmark = ifyouthinkallthesewordsrhymetapthecheckmark;
            Ifyouthinkthesewordsrhyme = ifyouthinkthesewordsrhyme;
            Ifyouthinkthiswordoesntrhymetapthecheckmark = ifyouthinkthiswordoesntrhymetapthecheckmark;
            Letsslimethiswordanothertime = letsslimethiswordanothertime;
            Letskeepgoing = letskeepgoing;
            Letskeeprhyming = letskeeprhyming;
            Letsplayslimeorchime = letsplayslimeorchime;
            Letsrhymewithnewwords = letsrhymewithnewwords;
            Letstrytheseagain = letstrytheseagain;
            Lightupallthemoonbeamstowinthegame = lightupallthemoonbeamstowinthegame;
            Lightupallthesunbeamstowinthegame = lightupallthesunbeamstowinthegame;
            Listen = listen;
            Listenalt = listenalt;
            Listentotheendingsoundswhisper = listentotheendingsoundswhisper;
            No = no;
            Nomoonbeams = nomoonbeams;
            Nosunbeams = nosunbeams;
            Orsetupforslime = orsetupforslime;
            Orshouldweslime = orshouldweslime;
            Samestartingsound = samestartingsound;
            Slipperslimetime = slipperslimetime;
            Slipperyslimetimealt = slipperyslimetimealt;
            Slipintoslime = slipintoslime;
            Sooooseeemsoar = sooooseeemsoar;
            Soitdoesntrhymeemphasized = soitdoesntrhymeemphasized;
            Soitdoesntrhyme = soitdoesntrhyme;
            Sotheydontrhyme = sotheydontrhyme;
            Sotheydontrhymeeither = sotheydontrhymeeither;
            Sotheyrhyme = sotheyrhyme;
            Sotheyrhymeaffirming = sotheyrhymeaffirming;
            Sotheyrhymebackup = sotheyrhymebackup;
            Sotheyrhymepitchy = sotheyrhymepitchy;
            Taponeachblurttocheck = taponeachblurttocheck;
            Tapthecheckmark = tapthecheckmark;
            Taptheknobtogetstarted = taptheknobtogetstarted;
            Taptheknobtolaunchtheblurts = taptheknobtolaunchtheblurts;
            Thatsarhyme = thatsarhyme;
            Theseblurtseachsayaword = theseblurtseachsayaword;
            Theseendwithdifferentsounds = theseendwithdifferentsounds;
            Thesewordsbothstartwiththesamesound = thesewordsbothstartwiththesamesound;
            Thesewordsbothstartwiththesamesoundalt = thesewordsbothstartwiththesamesoundalt;
            Theyallendwiththesamesounds = theyallendwiththesamesounds;
            Theydoendwiththesamesound = theydoendwiththesamesound;
            Theydoendwiththesamesounds = theydoendwiththesamesounds;
            Theydorhyme = theydorhyme;
            Theyendwiththedifferentsounds = theyendwiththedifferentsounds;
            Theyendwiththesamesoundssotheyrhyme = theyendwiththesamesoundssotheyrhyme;
            Theyrhyme = theyrhyme;
            Theyrhymeemphasized = theyrhymeemphasized;
            Theystartwithdifferentsounds = theystartwithdifferentsounds;
            Theystartwiththesamesound = theystartwiththesamesound;
            Theoneswhorhymeearnyouachime = theoneswhorhymeearnyouachime;
            Thistimefindthetwowordsthatrhymeandtheoneyoushouldslime = thistimefindthetwowordsthatrhymeandtheoneyoushouldslime;
            Thistimefindtwosetsofrhymingwords = thistimefindtwosetsofrhymingwords;
            Timefortakeoff = timefortakeoff;
            Timeforachime = timeforachime;
            Timeforslime = timeforslime;
            Tryagain = tryagain;
            Trytofindallthewordsthatrhymetheveryfirsttime = trytofindallthewordsthatrhymetheveryfirsttime;
            Trytogettherhymetheveryfirsttime = trytogettherhymetheveryfirsttime;
            Youearnedyourfirstmoonbeam = youearnedyourfirstmoonbeam;
            Youearnedyourfirstsunbeam = youearnedyourfirstsunbeam;
            Yougotachime = yougotachime;
            Yougotachimealt = yougotachimealt;
            Yougotanotherchime = yougotanotherchime;
            Youlitupallthemoonbeams = youlitupallthemoonbeams;
            Youlitupallthesunbeams = youlitupallthesunbeams;
            Greatjob = greatjob;
            Sotheyrhymealt = sotheyrhymealt;
            Andslime = andslime;
            Doesnotrhyme = doesnotrhyme;
            Wordformat = wordformat;
            Tapheretogetstarted = tapheretogetstarted;
            Taphere = taphere;
            Keepgoing = keepgoing;
            Andthewordyoushouldslime = andthewordyoushouldslime;
            // Andwonthegame takes its value from andwonthegame, the all-lowercase parameter in the
            // fourth position.
            Andwonthegame = andwonthegame;
            // Keeppracticing, Goodtry and Butyoudidntwinthistime come from the fifth, sixth and
            // seventh parameters, so they sit just after congrats and andwonthegame in a
            // positional call even though their properties are declared near the end.
            Keeppracticing = keeppracticing;
            Goodtry = goodtry;
            Butyoudidntwinthistime = butyoudidntwinthistime;
            Theyendwiththesamesounds = theyendwiththesamesounds;
            Dothesewordsstartwiththesamesound = dothesewordsstartwiththesamesound;
            Dragthewordthatdoesntstartwiththesamesoundtotheslimeseat = dragthewordthatdoesntstartwiththesamesoundtotheslimeseat;
            Dragthiswordtotheslimeseat = dragthiswordtotheslimeseat;
            Findthewordsthatstartwiththesamesoundtheveryfirsttime = findthewordsthatstartwiththesamesoundtheveryfirsttime;
            Ifyouthinkallthesewordsstartwiththesamesound = ifyouthinkallthesewordsstartwiththesamesound;
            Ifyouthinkthesewordsstartwiththesamesound = ifyouthinkthesewordsstartwiththesamesound;
            Ifyouthinkthiswordstartswithadifferentsound = ifyouthinkthiswordstartswithadifferentsound;
            Letsplaywithnewwords = letsplaywithnewwords;
            Listentothebeginningsoundswhisper = listentothebeginningsoundswhisper;
            Slipperslimetimealt2 = slipperslimetimealt2;
            Startswithadifferentsound = startswithadifferentsound;
            Thesewordsstartwithdifferentsoundsemphasized = thesewordsstartwithdifferentsoundsemphasized;
            Thesewordsstartwiththesamesound = thesewordsstartwiththesamesound;
            Theyallstartwiththesamesound = theyallstartwiththesamesound;
            Theydostartwiththesamesound = theydostartwiththesamesound;
            Theystartwiththesamesoundcomparisons = theystartwiththesamesoundcomparisons;
            Theystartwiththesamesoundfast = theystartwiththesamesoundfast;
            Theystartwithdifferentsoundsalt = theystartwithdifferentsoundsalt;
            Thistimefindthetwowordsthatstartwiththesamesound = thistimefindthetwowordsthatstartwiththesamesound;
            Vandoesntstartwiththesamesoundassayandsit = vandoesntstartwiththesamesoundassayandsit;
            // The value assigned here is the second-to-last constructor argument, just before
            // listentothestartingsoundswhisper.
            Ifyouthinkthisworddoesntrhymedragithere = ifyouthinkthisworddoesntrhymedragithere;
            // Dragithere comes from the very first constructor parameter despite being assigned
            // close to the end.
            Dragithere = dragithere;
            // This value comes from the second constructor parameter, right after dragithere.
            Thistimefindtwosetsofwordsthatstartwiththesamesound = thistimefindtwosetsofwordsthatstartwiththesamesound;
            // Once this runs, every property of the class holds the argument passed for it, and
            // nothing in the class changes those values afterwards.
            Listentothestartingsoundswhisper = listentothestartingsoundswhisper;
        }
    }
    /// <summary>
    /// PhonemeKeys holds a single string, so a caller passes just that one value and has no
    /// parameter order to get wrong.
    /// </summary>
    internal class PhonemeKeys
    {
        /// <summary>
        /// The value is kept exactly as passed, so any placeholder in it is filled by the code that
        /// reads it, not here; the private setter means it stays fixed for the life of the
        /// instance.
        /// </summary>
        public string PhonemeFormat { get; private set; }

        public PhonemeKeys(string phonemeFormat)
        {
            // There is no null or empty check, so a missing template shows up only where a reader
            // uses it.
            PhonemeFormat = phonemeFormat;
        }
    }
}
