/*
 * Bundles the fixed configuration for the bird house. It holds object and locator paths, tag
 * names, a layer name, named trigger and flag strings, a spotlight path format with a count, and
 * an array of tile slot paths. One constructor takes every value by position and stores each one
 * in a property with a private setter. Nothing is validated, defaulted or derived. BirdHouseModel
 * receives an instance and exposes it unchanged as ViewData, so a reader of ViewData sees exactly
 * what the creator passed in.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    /// <summary>
    /// All 56 properties have private setters and only the constructor assigns them. An instance
    /// therefore cannot change after construction, except through the elements of the TileSlotPaths
    /// array.
    /// </summary>
    internal class BirdHouseViewData
    {
        /// <summary>
        /// Path strings are stored exactly as given. The class never checks whether they are null,
        /// empty or point at anything, so a bad value is accepted here without error.
        /// </summary>
        public string DiscardBinGameObjectPath { get; private set; }
        public string AnimatorPath { get; private set; }
        public string DoneButtonPath { get; private set; }
        /// <summary>
        /// DoneButtonClickablePath is declared fourth, but it is the sixth constructor argument,
        /// after pendulumPath.
        /// </summary>
        public string DoneButtonClickablePath { get; private set; }
        public string DoneButtonOffPath { get; private set; }
        public string PendulumPath { get; private set; }

        // these need to be passed from the store
        public string TilePositionOneLocatorPath { get; private set; }
        /// <summary>
        /// The four tile position paths and three word tile paths are separate properties rather
        /// than arrays, so those counts are fixed by the shape of the class. TileSlotPaths further
        /// down is the only variable-length collection of paths.
        /// </summary>
        public string TilePositionTwoLocatorPath { get; private set; }
        public string TilePositionThreeLocatorPath { get; private set; }
        public string TilePositionFourLocatorPath { get; private set; }
        public string WordTileOneLocatorPath { get; private set; }
        public string WordTileTwoLocatorPath { get; private set; }
        public string WordTileThreeLocatorPath { get; private set; }
        public string PendulumLocatorPath { get; private set; }
        public string DoneButtonLocatorPath { get; private set; }
        /// <summary>
        /// SpotlightPathFormat and MaxSpotlights are the sixteenth and seventeenth arguments.
        /// MaxSpotlights is the only int in the class and is stored without a range check, so zero
        /// or a negative count is accepted.
        /// </summary>
        public string SpotlightPathFormat { get; private set; }
        public int MaxSpotlights { get; private set; }
        /// <summary>
        /// Trigger, flag and tag names from here on are plain strings, so a misspelled name
        /// compiles and is stored unchanged.
        /// </summary>
        public string ResetTrigger { get; private set; }
        public string BirdHouseIdleTrigger { get; private set; }
        public string BirdHouseShakeTrigger { get; private set; }
        public string PendulumIdleTrigger { get; private set; }
        public string PendulumUpTrigger { get; private set; }
        public string PendulumSwingTrigger { get; private set; }

        /// <summary>
        /// HatchOpenFlag and ButtonEnableFlag are named as flags while their neighbours are named
        /// as triggers, but the class stores both kinds identically.
        /// </summary>
        public string HatchOpenFlag { get; private set; }
        public string ButtonDownTrigger { get; private set; }

        public string ButtonUpTrigger { get; private set; }
        public string DoorsOpenTrigger { get; private set; }
        public string DoorsCloseTrigger { get; private set; }
        public string SliderStartTrigger { get; private set; }
        public string SliderFinishTrigger { get; private set; }
        public string ButtonEnableFlag { get; private set; }
        public string CuckooLocator { get; private set; }
        public string ChickeeLocator { get; private set; }
        public string TileDragLocatorZPath { get; private set; }

        public string TileMorphEffectPath { get; private set; }

        public string PendulumLeftTag { get; private set; }
        public string PendulumRightTag { get; private set; }
        public string PendulumIdleTag { get; private set; }
        public string PendulumAnimatorLayerName { get; private set; }

        /// <summary>
        /// SliderLeftExtreme and SliderRightExtreme have no Path suffix, unlike SliderPath next to
        /// them, yet all three are stored the same way.
        /// </summary>
        public string SliderLeftExtreme { get; private set; }
        public string SliderRightExtreme { get; private set; }
        public string SliderPath { get; private set; }
        public string PendulumUpperRightPath { get; private set; }

        public string LeftStartPath { get; private set; }
        public string LeftToMidSmallPath { get; private set; }
        public string LeftToMidMediumPath  { get; private set; }
        public string SliderAttractEffectPath { get; private set; }
        public string DoneButtonMaterialChildPath { get; private set; }

        public string GroundColliderPath { get; private set; }
        // this variable holds our slot positions
        public string[] TileSlotPaths { get; private set; }

        /// <summary>
        /// These six keep the lowercase spelling of their parameters, for example
        /// Slideranimatorpath rather than SliderAnimatorPath, so a search for camel-case names will
        /// miss them.
        /// </summary>
        public string Slideranimatorpath { get; private set; }
        public string Sliderlightpulsetrigger { get; private set; }
        public string Sliderlightontrigger { get; private set; }
        public string Sliderlightofftrigger { get; private set; }
        public string Slidermoveattract { get; private set; }
        public string Slidermovedefault { get; private set; }

        /// <summary>
        /// Arguments are matched only by position, and 54 of the 56 are strings, so swapping two
        /// string arguments compiles and silently stores each value under the other's property.
        /// Named arguments avoid this. The parameter order follows the property declarations except
        /// for doneButtonClickablePath, which comes sixth. Example: a caller that follows the
        /// property list and passes the clickable path fourth would put it into DoneButtonOffPath,
        /// and would put the pendulum path into DoneButtonClickablePath.
        /// </summary>
        public BirdHouseViewData(string discardBinGameObjectPath,
                                 string animatorPath,
                                 string doneButtonPath,
                                 string doneButtonOffPath,
                                 string pendulumPath,
                                 string doneButtonClickablePath,
                                 string tilePositionOneLocatorPath,
                                 string tilePositionTwoLocatorPath,
                                 string tilePositionThreeLocatorPath,
                                 string tilePositionFourLocatorPath,
                                 string wordTileOneLocatorPath,
                                 string wordTileTwoLocatorPath,
                                 string wordTileThreeLocatorPath,
                                 string pendulumLocatorPath,
                                 string doneButtonLocatorPath,
                                 string spotlightPathFormat,
                                 int maxSpotlights,
                                 string resetTrigger,
                                 string birdHouseIdleTrigger,
                                 string birdHouseShakeTrigger,
                                 string pendulumIdleTrigger,
                                 string pendulumUpTrigger,
                                 string pendulumSwingTrigger,

                                 string hatchOpenFlag,
                                 string buttonDownTrigger,

                                 string buttonUpTrigger,
                                 string doorsOpenTrigger,
                                 string doorsCloseTrigger,
                                 string sliderStartTrigger,
                                 string sliderFinishTrigger,
                                 string buttonEnableFlag,
                                 string cuckooLocator,
                                 string chickeeLocator,
                                 string tileDragLocatorZPath,
                                 string tileMorphEffectPath,
                                 string pendulumLeftTag,
                                 string pendulumRightTag,
                                 string pendulumIdleTag,
                                 string pendulumAnimatorLayerName,
                                 string sliderLeftExtreme,
                                 string sliderRightExtreme,
                                 string sliderPath,
                                 string pendulumUpperRightPath,
                                 string leftStartPath,
                                 string leftToMidSmallPath,
                                 string leftToMidMediumPath,
                                 string sliderAttractEffectPath,
                                 string doneButtonMaterialChildPath,
                                 string groundColliderPath,
                                 string[] tileSlotPaths,

                                 string slideranimatorpath,
                                 string sliderlightpulsetrigger,
                                 string sliderlightontrigger,
                                 string sliderlightofftrigger,
                                 string slidermoveattract,
                                 string slidermovedefault
                                 ) {
            // Assignments here follow neither the parameter order nor the declaration order; for
            // example, SpotlightPathFormat and MaxSpotlights are set after ButtonEnableFlag. The
            // order has no effect, because no assignment reads another property.
            DiscardBinGameObjectPath    = discardBinGameObjectPath;
            AnimatorPath                = animatorPath;
            DoneButtonPath              = doneButtonPath;
            DoneButtonOffPath           = doneButtonOffPath;
            DoneButtonClickablePath     = doneButtonClickablePath;
            PendulumPath                = pendulumPath;
            TilePositionOneLocatorPath  = tilePositionOneLocatorPath;
            TilePositionTwoLocatorPath  = tilePositionTwoLocatorPath;
            TilePositionThreeLocatorPath  = tilePositionThreeLocatorPath;
            TilePositionFourLocatorPath = tilePositionFourLocatorPath;
            WordTileOneLocatorPath      = wordTileOneLocatorPath;
            WordTileTwoLocatorPath      = wordTileTwoLocatorPath;
            WordTileThreeLocatorPath    = wordTileThreeLocatorPath;
            PendulumLocatorPath         = pendulumLocatorPath;
            DoneButtonLocatorPath       = doneButtonLocatorPath;
            ResetTrigger                = resetTrigger;
            BirdHouseIdleTrigger        = birdHouseIdleTrigger;
            BirdHouseShakeTrigger       = birdHouseShakeTrigger;
            PendulumIdleTrigger         = pendulumIdleTrigger;
            PendulumUpTrigger           = pendulumUpTrigger;
            PendulumSwingTrigger        = pendulumSwingTrigger;

            HatchOpenFlag               = hatchOpenFlag;
            ButtonDownTrigger           = buttonDownTrigger;

            ButtonUpTrigger = buttonUpTrigger;
            DoorsOpenTrigger = doorsOpenTrigger;
            DoorsCloseTrigger = doorsCloseTrigger;
            SliderStartTrigger = sliderStartTrigger;
            SliderFinishTrigger = sliderFinishTrigger;
            ButtonEnableFlag = buttonEnableFlag;
            SpotlightPathFormat         = spotlightPathFormat;
            MaxSpotlights               = maxSpotlights;
            CuckooLocator = cuckooLocator;
            ChickeeLocator = chickeeLocator;
            TileDragLocatorZPath = tileDragLocatorZPath;
            TileMorphEffectPath = tileMorphEffectPath;

            // Anim Driver - Pendulum data
            PendulumLeftTag               = pendulumLeftTag;
            PendulumRightTag              = pendulumRightTag;
            PendulumIdleTag               = pendulumIdleTag;
            PendulumAnimatorLayerName     = pendulumAnimatorLayerName;

            SliderLeftExtreme = sliderLeftExtreme;
            SliderRightExtreme = sliderRightExtreme;
            SliderPath = sliderPath;

            PendulumUpperRightPath = pendulumUpperRightPath;

            LeftStartPath = leftStartPath;
            LeftToMidSmallPath = leftToMidSmallPath;
            LeftToMidMediumPath = leftToMidMediumPath;
            SliderAttractEffectPath = sliderAttractEffectPath;
            DoneButtonMaterialChildPath = doneButtonMaterialChildPath;

            GroundColliderPath = groundColliderPath;
            // The array reference is stored, not copied. Later changes the creator makes to its
            // elements show through TileSlotPaths, and a null array is stored as null.
            TileSlotPaths = tileSlotPaths;

            // The last six parameters are assigned in the order they are declared. A parameter
            // added after them without a default value breaks every existing positional call.
            Slideranimatorpath = slideranimatorpath;
            Sliderlightpulsetrigger = sliderlightpulsetrigger;
            Sliderlightontrigger = sliderlightontrigger;
            Sliderlightofftrigger = sliderlightofftrigger;

            Slidermoveattract = slidermoveattract;
            Slidermovedefault = slidermovedefault;
        }
    }
}
