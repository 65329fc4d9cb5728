/*
 * Holds a clickable's setup: the child paths of its normal, pressed and disabled visuals, which
 * ClickableView looks up under its transform.
 */
namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public class ClickableModel : IClickableModel
    {
        public SetupData Data { get; private set; }

        public ClickableModel(SetupData data)
        {
            Data = data;
        }

        /// <summary>
        /// Values are fixed at construction; an empty or null path makes the view skip that state.
        /// </summary>
        public class SetupData
        {
            public static SetupData DefaultData { get; private set; }

            public string NormalStatePath { get; private set; }
            public string PressedStatePath { get; private set; }
            public string DisabledStatePath { get; private set; }

            /// <summary>
            /// The static constructor builds DefaultData once, before SetupData is first used, so
            /// every default model shares that instance.
            /// </summary>
            static SetupData()
            {
                DefaultData = new SetupData(
                    normalStatePath: "NormalState",
                    pressedStatePath: "PressedState",
                    disabledStatePath: "DisabledState");
            }

            public SetupData(string normalStatePath, string pressedStatePath, string disabledStatePath)
            {
                NormalStatePath = normalStatePath;
                PressedStatePath = pressedStatePath;
                DisabledStatePath = disabledStatePath;
            }
        }
    }
}
