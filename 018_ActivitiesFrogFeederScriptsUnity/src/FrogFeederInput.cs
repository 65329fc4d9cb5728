/*
 * A small input state machine. FrogFeederGame swaps between a paused state that ignores input and
 * an answer-select state that raycasts clicks. Setting InputState calls OnStart on the new state,
 * and OnUpdate forwards each frame's delta time to the current state.
 */
namespace Activities.FrogFeeder.Scripts.Unity
{
    public class FrogFeederInput
    {
        private FrogFeederInputState _inputState;
        public FrogFeederInputState InputState
        {
            get => _inputState; 
            set
            {
                _inputState = value;
                // OnStart runs on every assignment, including reassigning the state that is
                // already current.
                _inputState.OnStart();
            }
        }

        public void OnUpdate(float deltaTime)
        {
            // Null-conditional because no state exists until one is first assigned.
            _inputState?.OnUpdate(deltaTime);
        }
    }
    
    public abstract class FrogFeederInputState
    {
        public virtual void OnStart()
        {
           
        }
        
        public virtual void OnUpdate(float deltaTime)
        {
            
        }
    }

    /// <summary>
    /// Inherits the empty base methods, so clicks are ignored while this state is current.
    /// </summary>
    public class FrogFeederPausedInputState : FrogFeederInputState
    {
        
    }

    public class FrogFeederAnswerSelectInputState : FrogFeederInputState
    {
        public delegate void FlyClickHandler(string choice, FlyPosition position);
        public event FlyClickHandler OnClickedFly;
        
        public delegate void PromptClickHandler(string promptVoAddress);
        public event PromptClickHandler OnClickedPrompt;
        
        public override void OnUpdate(float deltaTime)
        {
            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                // Reacts only in the frame the left button goes down, casting from the main camera
                // through the mouse position to the first hit collider.
                if (UnityEngine.Physics.Raycast(UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition), out var hit))
                {
                    // Searches the hit object and its parents, so clicking a child mesh of a fly
                    // still counts.
                    var flyController = hit.collider.GetComponentInParent<FlyController>();
                    if (flyController != null)
                    {
                        OnClickedFly?.Invoke(flyController.ChoiceText, flyController.Position);
                    }
                    
                    // Both checks run on the same hit, so an object under both a fly and a prompt
                    // raises both events.
                    var promptController = hit.collider.GetComponentInParent<PromptController>();
                    if (promptController != null)
                    {
                        promptController.DisplayImage();
                        OnClickedPrompt?.Invoke(promptController.PromptVoAddress);
                    }
                }
            }
        }
    }
}
