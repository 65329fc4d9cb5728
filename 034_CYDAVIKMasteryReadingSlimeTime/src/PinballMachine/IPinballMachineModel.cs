using CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.PinballMachine
{
    /// <summary>
    /// Model Interface for an IPinballMachine.  Read-Only interface of view data to the world.
    /// </summary>
   internal interface IPinballMachineModel
   {
       /// <summary>
       /// Read-only access: the model exposes the view data but the world cannot change it through
       /// this interface.
       /// </summary>
       PinballMachineViewData ViewData { get;  }
   }
}
