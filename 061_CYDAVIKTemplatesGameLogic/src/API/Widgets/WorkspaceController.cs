/*
 * Extends the widget base with input checks and answer feedback. Subclasses decide validity and
 * correctness and may override the highlight, reset and show-answer steps, which otherwise finish
 * at once. They call InvokeOnInputChange to notify InputChange subscribers.
 */
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.API.Events;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System;

namespace CYDAVIK.TemplatesGameLogic.API.Widgets
{
    public abstract class WorkspaceController<TWidgetDataType> : WidgetController<TWidgetDataType>, IWorkspaceController
    {
        #region Members

        /// <summary>
        /// Starts with an empty handler, so invoking it never hits null even when nothing has
        /// subscribed.
        /// </summary>
        private event EventHandler<InputChangeEventArgs> _inputChangeEvent = (_, __) => { };

        #endregion //Members

        #region Properties

        #region IWidgetController

        public event EventHandler<InputChangeEventArgs> InputChange
        {
            add
            {
                // Removing first keeps a handler from being subscribed twice, so adding the same
                // delegate again still leaves one copy.
                _inputChangeEvent -= value;
                _inputChangeEvent += value;
            }
            remove
            {
                _inputChangeEvent -= value;
            }
        }

        #endregion //IWidgetController

        #endregion //Properties

        #region Methods

        #region IWidgetController

        public abstract bool IsInputValid();

        public abstract bool IsCorrect();

        public virtual UniTask OnHighlightCorrectAnswer()
        {
            return UniTask.CompletedTask;
        }

        public virtual UniTask OnHighlightWrongAnswer()
        {
            return UniTask.CompletedTask;
        }

        public virtual UniTask OnReset()
        {
            return UniTask.CompletedTask;
        }

        public virtual UniTask ShowCorrectAnswer()
        {
            return UniTask.CompletedTask;
        }

        #endregion //IWidgetController

        protected void InvokeOnInputChange(InputChangeEventArgs eventArgs = null)
        {
            // A null argument is replaced by InputChangeEventArgs.Empty, so handlers receive
            // non-null args from here.
            _inputChangeEvent(this, eventArgs ?? InputChangeEventArgs.Empty);
        }

        #endregion //Methods
        /// <summary>
        /// By default this returns a new, empty validation object, whatever the token holds.
        /// </summary>
        public virtual ActivityValidationData GetWorkspaceValidationData(JToken data)
        {
            return new ActivityValidationData();
        }
    }
} //namespace CYDAVIK.TemplatesGameLogic.API.Widgets
