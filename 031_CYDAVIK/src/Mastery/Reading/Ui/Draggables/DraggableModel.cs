/*
 * Holds the setup a draggable is built from: which axes are frozen, and paths for its normal,
 * pressed and disabled states. Only the frozen axes can change after construction.
 */
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public class DraggableModel : IDraggableModel
    {
        public SetupData Data { get; private set; }

        public DraggableModel(SetupData data)
        {
            Data = data;
        }
        /// <summary>
        /// This writes through to the SetupData instance, so any other model that shares the same
        /// data, such as DefaultData, sees the change too.
        /// </summary>
        public void SetFreezeAxes(DraggableAxisFreeze freezeAxes)
        {
            Data.SetFreezeAxes(freezeAxes);
        }

        public class SetupData
        {
            /// <summary>
            /// Built once by the static constructor with no frozen axes. It is a single shared
            /// instance, not a fresh copy for each model that uses it.
            /// </summary>
            public static SetupData DefaultData { get; private set; }
            public DraggableAxisFreeze FreezeAxes { get; private set; }
            public string NormalStatePath { get; private set; }
            public string PressedStatePath { get; private set; }
            public string DisabledStatePath { get; private set; }

            static SetupData()
            {
                DefaultData = new SetupData(
                    freezeAxes: DraggableAxisFreeze.None,
                    normalStatePath: "NormalState",
                    pressedStatePath: "PressedState",
                    disabledStatePath: "DisabledState");
            }
            public SetupData(DraggableAxisFreeze freezeAxes, string normalStatePath, string pressedStatePath, string disabledStatePath)
            {
                FreezeAxes = freezeAxes;
                NormalStatePath = normalStatePath;
                PressedStatePath = pressedStatePath;
                DisabledStatePath = disabledStatePath;
            }
            public void SetFreezeAxes(DraggableAxisFreeze freezeAxes)
            {
                FreezeAxes = freezeAxes;
            }
        }
    }
}
