/*
 * View-level counterpart of IDraggableController, with the same event, enable flag, transform and
 * Dispose.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public interface IDraggableView : IView<IDraggableModel>
    {
        event DraggableEventHandler Dragged;

        bool IsEnabled { get; set; }
        Transform Transform { get; }
        void Dispose();
    }
}
