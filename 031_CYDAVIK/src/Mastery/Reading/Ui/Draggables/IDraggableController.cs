/*
 * Controller for a draggable object: it raises Dragged through the DraggableEventHandler delegate
 * declared here, which IBlurt and ITile also use, and can be switched on or off and disposed.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public delegate void DraggableEventHandler(object sender, DraggableEventArgs args);

    public interface IDraggableController : IController<IDraggableModel, IDraggableView>
    {
        event DraggableEventHandler Dragged;

        bool IsEnabled { get; set; }
        Transform Transform { get; }
        void Dispose();
    }
}
