/*
 * Holds one fixed set of values for the pinball machine view code: strings whose names mark them
 * as paths, triggers, flags, tags, layer names, locators and formats, plus one
 * AnimatedTextureSetupData and one string array. Every value comes in through the single
 * constructor and goes into a property with a private setter. Nothing else in the class writes
 * these properties, so an instance does not change after it is built. The class does no lookup,
 * validation or formatting of its own: a null or misspelled string is stored as given and only
 * matters where other code reads it. Being internal, it can be built and read only inside its own
 * assembly.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    /// <summary>
    /// The constructor's parameter order does not follow the order the properties are declared in,
    /// and nearly every parameter is a string. A positional call with two arguments swapped still
    /// compiles and quietly stores each value under the other property.
    /// </summary>
    internal class PinballMachineViewData
    {
        /// <summary>
        /// The constructor takes these three as its sixth, seventh and ninth arguments, not first.
        /// Its first five arguments go to Robotpuddlespath, Robotslimesplashpath, Robotpath,
        /// Robotlocator and Sunintrohittrigger.
        /// </summary>
        public string AnimatorPath { get; private set; }
        public string ResetTrigger { get; private set; }
        public string LeverPath { get; private set; }

        /// <summary>
        /// DoneButtonPath is the eighth constructor argument, ahead of leverPath. DoneButtonLocator
        /// is the twenty-third, right after the three shelf locators. Each numbered locator
        /// property is set only from the parameter with the same number suffix.
        /// </summary>
        public string DoneButtonPath { get; private set; }
        public string DoneButtonLocator { get; private set; }
        public string BlurtTriggerLocator1 { get; private set; }
        public string BlurtTriggerLocator2 { get; private set; }
        public string BlurtTriggerLocator3 { get; private set; }
        public string BlurtTriggerLocator4 { get; private set; }
        /// <summary>
        /// The boss locators are set from parameters placed after flipperset2rightpath near the end
        /// of the list, not from the ones beside blurtTriggerLocator1 to 4.
        /// </summary>
        public string BossBlurtTriggerLocator1 { get; private set; }
        public string BossBlurtTriggerLocator2 { get; private set; }
        public string BossBlurtTriggerLocator3 { get; private set; }
        public string BossBlurtTriggerLocator4 { get; private set; }
        public string BlurtDunkShelfLocator { get; private set; }
        public string BlurtTubeLocator1 { get; private set; }
        public string BlurtTubeLocator2 { get; private set; }
        public string BlurtTubeLocator3 { get; private set; }
        public string BlurtTubeLocator4 { get; private set; }
        public string BlurtTubeLocator5 { get; private set; }
        public string BlurtShelfLocator1 { get; private set; }
        public string BlurtShelfLocator2 { get; private set; }
        public string BlurtShelfLocator3 { get; private set; }
        /// <summary>
        /// The door locators are passed after sunrayOffButtonFormat, away from the shelf locators
        /// they are declared beside. The door and tube sets run to 5, the trigger sets to 4 and the
        /// shelf set to 3.
        /// </summary>
        public string BlurtDoorLocator1 { get; private set; }
        public string BlurtDoorLocator2 { get; private set; }
        public string BlurtDoorLocator3 { get; private set; }
        public string BlurtDoorLocator4 { get; private set; }
        public string BlurtDoorLocator5 { get; private set; }

        /// <summary>
        /// ButtonEnableFlag is declared first in this group but is set from the parameter just
        /// before dunkshelffliptrigger, late in the list.
        /// </summary>
        public string ButtonEnableFlag { get; private set; }
        public string Donebuttonpushtrigger { get; private set; }
        public string Doorfullopentrigger { get; private set; }
        public string Doorhalfopentrigger { get; private set; }
        public string Doorclosetrigger { get; private set; }
        public string Dunkshelfuptrigger { get; private set; }
        public string Dunkshelfdowntrigger { get; private set; }
        public string Leftleverfliptrigger { get; private set; }
        /// <summary>
        /// Poolshaketrigger here and PoolShakeTrigger further down differ only in letter case. They
        /// are separate properties filled from separate parameters (poolshaketrigger and
        /// poolShakeTrigger), so a value given to one never reaches the other.
        /// </summary>
        public string Poolshaketrigger { get; private set; }
        public string Shelfintrigger { get; private set; }
        public string Shelfouttrigger { get; private set; }
        public string Springpulltrigger { get; private set; }
        public string Springreleasetrigger { get; private set; }
        public string Sunhittrigger { get; private set; }
        public string Sunoutflag { get; private set; }
        public string Targethittrigger { get; private set; }
        public string Releasetag { get; private set; }
        /// <summary>
        /// Both format strings, like OuterGlowFormat below, are stored unchanged; this class
        /// applies nothing to them.
        /// </summary>
        public string SunrayGlowControlFormat { get; private set; }
        public string SunrayOffButtonFormat { get; private set; }
        public string SpringLayerName { get; private set; }
        public string DoorLayerName { get; private set; }
        public string DoorFullOpenTag { get; private set; }
        /// <summary>
        /// The four tube lights are separate strings rather than a collection, so code that needs
        /// all of them must name each one.
        /// </summary>
        public string TubeLight1 { get; private set; }
        public string TubeLight2 { get; private set; }
        public string TubeLight3 { get; private set; }
        public string TubeLight4 { get; private set; }
        public string SlimePoolSplashPath { get; private set; }
        public string SunHit4blurtsTrigger { get; private set; }
        /// <summary>
        /// SlimeIdleTrigger and PoolShakeTrigger have lower-case twins, Slimeidletrigger and
        /// Poolshaketrigger, each filled from its own parameter. Callers must supply both values
        /// wherever both are read.
        /// </summary>
        public string SlimeIdleTrigger { get; private set; }
        public string PoolShakeTrigger { get; private set; }
        public string PoolSplashTrigger { get; private set; }
        public string PoolWavesTrigger { get; private set; }
        public string PoolFillTrigger { get; private set; }
        /// <summary>
        /// RightLeverFlipTrigger and LeftLeverResetTrigger follow poolFillTrigger in the parameter
        /// list. RightLeverResetTrigger is set from a parameter placed after
        /// poolSmallSplashTrigger, just before puddlepath1.
        /// </summary>
        public string RightLeverFlipTrigger { get; private set; }
        public string LeftLeverResetTrigger { get; private set; }
        public string RightLeverResetTrigger { get; private set; }

        /// <summary>
        /// The seven attract paths are passed one after another in this same order, straight after
        /// leftLeverResetTrigger.
        /// </summary>
        public string Leftshelfattractpath { get; private set; }
        public string Rightshelfattractpath { get; private set; }
        public string Leftflipper1attractpath { get; private set; }
        public string Rightflipper1attractpath { get; private set; }
        public string Leftflipper2attractpath { get; private set; }
        public string Rightflipper2attractpath { get; private set; }
        public string Slimeflipperattractpath { get; private set; }

        /// <summary>
        /// The four locator paths follow the attract paths in the constructor, in this same order.
        /// </summary>
        public string Leftflipperlocatorpath { get; private set; }
        public string Rightflipperlocatorpath { get; private set; }
        public string Slimeseatlocatorpath { get; private set; }
        public string Slimepoollocatorpath { get; private set; }

        /// <summary>
        /// These slime values are passed in this declared order, with the three meter paths after
        /// slimelayername. The constructor body assigns the meter paths before the slime triggers,
        /// which has no effect because no assignment reads another property.
        /// </summary>
        public string Slimeanimatorpath { get; private set; }
        public string Slimegushpath { get; private set; }
        public string Slimesplashpath { get; private set; }
        public string Slimedetachpath { get; private set; }
        public string Slimedraintrigger { get; private set; }
        public string Slimescrolltrigger { get; private set; }
        public string Slimeidletrigger { get; private set; }
        public string Starttag { get; private set; }
        public string Splashtag { get; private set; }
        public string Detachtag { get; private set; }
        public string Slimelayername { get; private set; }
        public string Metersixpath { get; private set; }
        public string Metereightpath { get; private set; }
        public string Metertenpath { get; private set; }
        public string OuterGlowFormat { get; private set; }


        /// <summary>
        /// The constructor uses all-lower-case parameter names (flipperset1path,
        /// flipperset1leftpath) for these mixed-case properties. Each path is matched to the
        /// parameter with the same set number and side.
        /// </summary>
        public string Flipperset1Path { get; private set; }
        public string Flipperset2Path { get; private set; }
        public string Flipperset1Leftpath { get; private set; }
        public string Flipperset1Rightpath { get; private set; }
        public string Flipperset2Leftpath { get; private set; }
        public string Flipperset2Rightpath { get; private set; }
        public string Dunkshelffliptrigger { get; private set; }
        /// <summary>
        /// The lever triggers ending in 2 are independent of Leftleverfliptrigger,
        /// RightLeverFlipTrigger and the two reset triggers above. Each has its own parameter right
        /// after dunkshelffliptrigger.
        /// </summary>
        public string Leftleverfliptrigger2 { get; private set; }
        public string Leftleverresettrigger2 { get; private set; }
        public string Rightleverfliptrigger2 { get; private set; }
        public string Rightleverresettrigger2 { get; private set; }
        /// <summary>
        /// Robotpath and Robotlocator are the third and fourth constructor arguments, but
        /// RobotlocatorIntro is passed much later, after puddleontrigger.
        /// </summary>
        public string Robotpath { get; private set; }
        public string Robotlocator { get; private set; }
        public string RobotlocatorIntro { get; private set; }
        public string Sunintrohittrigger { get; private set; }
        /// <summary>
        /// Introoutropath is passed after robotblurtpathRoot, the reverse of the declaration order
        /// here.
        /// </summary>
        public string Introoutropath { get; private set; }
        public string RobotblurtpathRoot { get; private set; }
        public string Outroslimeanimatorpath { get; private set; }

        /// <summary>
        /// PoolSmallSplashTrigger is set from a parameter next to outroslimeanimatorpath, not
        /// beside poolSplashTrigger.
        /// </summary>
        public string PoolSmallSplashTrigger { get; private set; }
        /// <summary>
        /// The three puddle paths and three puddle triggers are passed together in this order,
        /// after rightLeverResetTrigger.
        /// </summary>
        public string Puddlepath1 { get; private set; }
        public string Puddlepath2 { get; private set; }
        public string Puddlepath3 { get; private set; }
        public string Puddleplaytrigger { get; private set; }
        public string Puddleresettrigger { get; private set; }
        public string Puddleontrigger { get; private set; }

        public string Tubelightsofftrigger { get; private set; }
        public string Tubelightsplaytrigger { get; private set; }

        public string Sunlocatorpath { get; private set; }

        /// <summary>
        /// The five area transform names are plain strings like the paths. They are passed one
        /// after another right after sunlocatorpath.
        /// </summary>
        public string Slimeareatransform { get; private set; }

        public string Homeareatransform { get; private set; }

        public string Chimearea0level1transform { get; private set; }

        public string Chimearea0level2transform { get; private set; }

        public string Chimearea1transform { get; private set; }

        /// <summary>
        /// Robotpuddlespath and Robotslimesplashpath are the first two constructor arguments.
        /// Robotrootpath is passed much later, just before robotAnimatedTextureSetupData.
        /// </summary>
        public string Robotpuddlespath { get; private set; }

        public string Robotslimesplashpath { get; private set; }

        public string Robotrootpath { get; private set; }

        /// <summary>
        /// This is the only member that is neither a string nor an array. Its type comes from the
        /// Blurts namespace imported at the top, and the constructor stores whatever it is given
        /// without checking it.
        /// </summary>
        public AnimatedTextureSetupData RobotAnimatedTextureSetupData { get; private set; }

        /// <summary>
        /// The six outro effect strings and then the three outro puddle animator strings follow
        /// robotAnimatedTextureSetupData in the parameter list, in this order.
        /// </summary>
        public string Outroeffect1 { get; private set; }
        public string Outroeffect2 { get; private set; }
        public string Outroeffect3 { get; private set; }
        public string Outroeffect4 { get; private set; }
        public string Outroeffect5 { get; private set; }
        public string Outroeffect6 { get; private set; }

        public string Outropuddleanimator1 { get; private set; }
        public string Outropuddleanimator2 { get; private set; }
        public string Outropuddleanimator3 { get; private set; }

        /// <summary>
        /// This is the only collection member; the class never checks its length or its elements.
        /// </summary>
        public string[] Materialswapobjects { get; private set; }

        /// <summary>
        /// The shadow path and the two shadow triggers are the last three parameters, in this
        /// order.
        /// </summary>
        public string Robotshadowpath { get; private set; }

        public string Shadowouttrigger { get; private set; }

        public string Shadowintrigger { get; private set; }

        /// <summary>
        /// Takes one argument per property and stores it unchanged. There are no defaults and no
        /// other overloads, so every caller must pass the full list, and null is accepted for any
        /// argument.
        /// </summary>
        public PinballMachineViewData(
            string robotpuddlespath,
            string robotslimesplashpath,
            string robotpath,
            string robotlocator,
            string sunintrohittrigger,
            string animatorPath,
            string resetTrigger,
            string doneButtonPath,
            string leverPath,
            string blurtTriggerLocator1,
            string blurtTriggerLocator2,
            string blurtTriggerLocator3,
            string blurtTriggerLocator4,
            string blurtDunkShelfLocator,
            string blurtTubeLocator1,
            string blurtTubeLocator2,
            string blurtTubeLocator3,
            string blurtTubeLocator4,
            string blurtTubeLocator5,
            string blurtShelfLocator1,
            string blurtShelfLocator2,
            string blurtShelfLocator3,
            string doneButtonLocator,
            string donebuttonpushtrigger,
            string doorfullopentrigger,
            string doorhalfopentrigger,
            string doorclosetrigger,
            string dunkshelfuptrigger,
            string dunkshelfdowntrigger,
            string leftleverfliptrigger,
            string poolshaketrigger,
            string shelfintrigger,
            string shelfouttrigger,
            string springpulltrigger,
            string springreleasetrigger,
            string sunhittrigger,
            string sunoutflag,
            string targethittrigger,
            string releasetag,
            string sunrayGlowControlFormat,
            string sunrayOffButtonFormat,
            string blurtDoorLocator1,
            string blurtDoorLocator2,
            string blurtDoorLocator3,
            string blurtDoorLocator4,
            string blurtDoorLocator5,
            string springLayerName,
            string doorLayerName,
            string doorFullOpenTag,
            string tubeLight1,
            string tubeLight2,
            string tubeLight3,
            string tubeLight4,
            string slimePoolSplashPath,
            string sunHit4blurtsTrigger,
            string slimeIdleTrigger,
            string poolShakeTrigger,
            string poolSplashTrigger,
            string poolWavesTrigger,
            string poolFillTrigger,
            string rightLeverFlipTrigger,
            string leftLeverResetTrigger,
            string leftshelfattractpath,
            string rightshelfattractpath,
            string leftflipper1attractpath,
            string rightflipper1attractpath,
            string leftflipper2attractpath,
            string rightflipper2attractpath,
            string slimeflipperattractpath,
            string leftflipperlocatorpath,
            string rightflipperlocatorpath,
            string slimeseatlocatorpath,
            string slimepoollocatorpath,
            string slimeanimatorpath,
            string slimegushpath,
            string slimesplashpath,
            string slimedetachpath,
            string slimedraintrigger,
            string slimescrolltrigger,
            string slimeidletrigger,
            string starttag,
            string splashtag,
            string detachtag,
            string slimelayername,
            string metersixpath,
            string metereightpath,
            string metertenpath,
            string outerGlowFormat,
            string flipperset1path,
            string flipperset2path,
            string flipperset1leftpath,
            string flipperset1rightpath,
            string flipperset2leftpath,
            string flipperset2rightpath,
            string bossBlurtTriggerLocator1,
            string bossBlurtTriggerLocator2,
            string bossBlurtTriggerLocator3,
            string bossBlurtTriggerLocator4,
            string buttonEnableFlag,
            string dunkshelffliptrigger,
            string leftleverfliptrigger2,
            string leftleverresettrigger2,
            string rightleverfliptrigger2,
            string rightleverresettrigger2,
            string robotblurtpathRoot,
            string introoutropath,
            string outroslimeanimatorpath,
            string poolSmallSplashTrigger,
            string rightLeverResetTrigger,
            string puddlepath1,
            string puddlepath2,
            string puddlepath3,
            string puddleplaytrigger,
            string puddleresettrigger,
            string puddleontrigger,
            string robotlocatorIntro,
            string tubelightsofftrigger,
            string tubelightsplaytrigger,
            string sunlocatorpath,
            string slimeareatransform,
            string homeareatransform,
            string chimearea0level1transform,
            string chimearea0level2transform,
            string chimearea1transform,
            string robotrootpath,
            AnimatedTextureSetupData robotAnimatedTextureSetupData,
            string outroeffect1,
            string outroeffect2,
            string outroeffect3,
            string outroeffect4,
            string outroeffect5,
            string outroeffect6,
            string outropuddleanimator1,
            string outropuddleanimator2,
            string outropuddleanimator3,
            string[] materialswapobjects,
            string robotshadowpath,
            string shadowouttrigger,
            string shadowintrigger)
        {
            // Each assignment stands alone, so the order of this body can be rearranged without
            // effect. It already differs from both the declaration order and the parameter order.
            AnimatorPath = animatorPath;
            ResetTrigger = resetTrigger;
            DoneButtonPath = doneButtonPath;
            LeverPath = leverPath;
            BlurtTriggerLocator1 = blurtTriggerLocator1;
            BlurtTriggerLocator2 = blurtTriggerLocator2;
            BlurtTriggerLocator3 = blurtTriggerLocator3;
            BlurtTriggerLocator4 = blurtTriggerLocator4;
            BlurtDunkShelfLocator = blurtDunkShelfLocator;
            BlurtTubeLocator1 = blurtTubeLocator1;
            BlurtTubeLocator2 = blurtTubeLocator2;
            BlurtTubeLocator3 = blurtTubeLocator3;
            BlurtTubeLocator4 = blurtTubeLocator4;
            BlurtTubeLocator5 = blurtTubeLocator5;
            BlurtShelfLocator1 = blurtShelfLocator1;
            BlurtShelfLocator2 = blurtShelfLocator2;
            BlurtShelfLocator3 = blurtShelfLocator3;
            DoneButtonLocator = doneButtonLocator;
            Donebuttonpushtrigger = donebuttonpushtrigger;
            Doorfullopentrigger = doorfullopentrigger;
            Doorhalfopentrigger = doorhalfopentrigger;
            Doorclosetrigger = doorclosetrigger;
            Dunkshelfuptrigger = dunkshelfuptrigger;
            Dunkshelfdowntrigger = dunkshelfdowntrigger;
            Leftleverfliptrigger = leftleverfliptrigger;
            Poolshaketrigger = poolshaketrigger;
            Shelfintrigger = shelfintrigger;
            Shelfouttrigger = shelfouttrigger;
            Springpulltrigger = springpulltrigger;
            Springreleasetrigger = springreleasetrigger;
            Sunhittrigger = sunhittrigger;
            Sunoutflag = sunoutflag;
            Targethittrigger = targethittrigger;
            Releasetag = releasetag;
            SunrayGlowControlFormat = sunrayGlowControlFormat;
            SunrayOffButtonFormat = sunrayOffButtonFormat;
            BlurtDoorLocator1 = blurtDoorLocator1;
            BlurtDoorLocator2 = blurtDoorLocator2;
            BlurtDoorLocator3 = blurtDoorLocator3;
            BlurtDoorLocator4 = blurtDoorLocator4;
            BlurtDoorLocator5 = blurtDoorLocator5;
            SpringLayerName = springLayerName;
            DoorLayerName = doorLayerName;
            DoorFullOpenTag = doorFullOpenTag;
            TubeLight1 = tubeLight1;
            TubeLight2 = tubeLight2;
            TubeLight3 = tubeLight3;
            TubeLight4 = tubeLight4;
            SlimePoolSplashPath = slimePoolSplashPath;
            SunHit4blurtsTrigger = sunHit4blurtsTrigger;
            SlimeIdleTrigger = slimeIdleTrigger;
            PoolShakeTrigger = poolShakeTrigger;
            PoolSplashTrigger = poolSplashTrigger;
            PoolWavesTrigger = poolWavesTrigger;
            PoolFillTrigger = poolFillTrigger;
            RightLeverFlipTrigger = rightLeverFlipTrigger;
            LeftLeverResetTrigger = leftLeverResetTrigger;
            Leftshelfattractpath = leftshelfattractpath;
            Rightshelfattractpath = rightshelfattractpath;
            Leftflipper1attractpath = leftflipper1attractpath;
            Rightflipper1attractpath = rightflipper1attractpath;
            Leftflipper2attractpath = leftflipper2attractpath;
            Rightflipper2attractpath = rightflipper2attractpath;
            Slimeflipperattractpath = slimeflipperattractpath;
            Leftflipperlocatorpath = leftflipperlocatorpath;
            Rightflipperlocatorpath = rightflipperlocatorpath;
            Slimeseatlocatorpath = slimeseatlocatorpath;
            Slimepoollocatorpath = slimepoollocatorpath;
            Slimeanimatorpath = slimeanimatorpath;
            Slimegushpath = slimegushpath;
            Slimesplashpath = slimesplashpath;
            Slimedetachpath = slimedetachpath;
            Metersixpath = metersixpath;
            Metereightpath = metereightpath;
            Metertenpath = metertenpath;
            Slimedraintrigger = slimedraintrigger;
            Slimescrolltrigger = slimescrolltrigger;
            Slimeidletrigger = slimeidletrigger;
            Starttag = starttag;
            Splashtag = splashtag;
            Detachtag = detachtag;
            Slimelayername = slimelayername;
            OuterGlowFormat = outerGlowFormat;
            Flipperset1Path = flipperset1path;
            Flipperset2Path = flipperset2path;
            Flipperset1Leftpath = flipperset1leftpath;
            Flipperset1Rightpath = flipperset1rightpath;
            Flipperset2Leftpath = flipperset2leftpath;
            Flipperset2Rightpath = flipperset2rightpath;
            BossBlurtTriggerLocator1 = bossBlurtTriggerLocator1;
            BossBlurtTriggerLocator2 = bossBlurtTriggerLocator2;
            BossBlurtTriggerLocator3 = bossBlurtTriggerLocator3;
            BossBlurtTriggerLocator4 = bossBlurtTriggerLocator4;
            ButtonEnableFlag = buttonEnableFlag;
            Dunkshelffliptrigger = dunkshelffliptrigger;
            Leftleverfliptrigger2 = leftleverfliptrigger2;
            Leftleverresettrigger2 = leftleverresettrigger2;
            Rightleverfliptrigger2 = rightleverfliptrigger2;
            Rightleverresettrigger2 = rightleverresettrigger2;
            Robotpath = robotpath;
            Robotlocator = robotlocator;
            RobotlocatorIntro = robotlocatorIntro;
            Sunintrohittrigger = sunintrohittrigger;
            RobotblurtpathRoot = robotblurtpathRoot;
            Introoutropath = introoutropath;
            Outroslimeanimatorpath = outroslimeanimatorpath;
            PoolSmallSplashTrigger = poolSmallSplashTrigger;
            RightLeverResetTrigger = rightLeverResetTrigger;
            Puddlepath1 = puddlepath1;
            Puddlepath2 = puddlepath2;
            Puddlepath3 = puddlepath3;
            Puddleplaytrigger = puddleplaytrigger;
            Puddleresettrigger = puddleresettrigger;
            Puddleontrigger = puddleontrigger;
            Tubelightsofftrigger = tubelightsofftrigger;
            Tubelightsplaytrigger = tubelightsplaytrigger;
            Sunlocatorpath = sunlocatorpath;
            Slimeareatransform = slimeareatransform;
            Homeareatransform = homeareatransform;
            Chimearea0level1transform = chimearea0level1transform;
            Chimearea0level2transform = chimearea0level2transform;
            Chimearea1transform = chimearea1transform;
            Robotpuddlespath = robotpuddlespath;
            Robotslimesplashpath = robotslimesplashpath;
            Robotrootpath = robotrootpath;
            RobotAnimatedTextureSetupData = robotAnimatedTextureSetupData;
            Outroeffect1 = outroeffect1;
            Outroeffect2 = outroeffect2;
            Outroeffect3 = outroeffect3;
            Outroeffect4 = outroeffect4;
            Outroeffect5 = outroeffect5;
            Outroeffect6 = outroeffect6;
            Outropuddleanimator1 = outropuddleanimator1;
            Outropuddleanimator2 = outropuddleanimator2;
            Outropuddleanimator3 = outropuddleanimator3;
            // Arrays are reference types, so this keeps the caller's array itself, not a copy.
            // Later changes the caller makes to its elements show through Materialswapobjects. The
            // private setter only stops the array from being replaced, not its elements from being
            // changed.
            Materialswapobjects = materialswapobjects;
            Robotshadowpath = robotshadowpath;
            Shadowouttrigger = shadowouttrigger;
            Shadowintrigger = shadowintrigger;
        }
    }
}
