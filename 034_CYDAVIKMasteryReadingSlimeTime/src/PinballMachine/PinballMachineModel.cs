/*
 * Holds the pinball machine's view data, which the constructor sets, and exposes it through
 * IPinballMachineModel.
 */
using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    internal class PinballMachineModel : IPinballMachineModel
    {
        public PinballMachineViewData ViewData { get; private set; }

        public PinballMachineModel(PinballMachineViewData viewData)
        {
            // The argument is stored as given, so passing null leaves ViewData null.
            ViewData = viewData;
        }
    }
}
