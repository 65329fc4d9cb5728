using CYDAVIK.FacadeService.Unity.V1.Interfaces;
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI;
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;
using CYDAVIK.FacadeService.V1.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.FacadeService.Unity.V1.Interfaces
{
    public interface IGameObject
    {
    }

    public interface ITransform
    {
    }
}

namespace CYDAVIK.FacadeService.Unity.V1.Interfaces.UI
{
    public interface IInputField
    {
    }

    public interface IButton
    {
    }

    public interface IToggle
    {
    }
}

namespace CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text
{
    public interface IText
    {
    }
}

namespace CYDAVIK.FacadeService.Unity.V1.Core
{
    public class GameObjectFacade : IGameObject
    {
        public GameObject Target { get; internal set; }
    }

    public class GameObjectFacadeProvider : IFacadeProvider
    {
        public object Create(GameObject target)
        {
            return new GameObjectFacade { Target = target };
        }
    }

    public class TransformFacade : Facade<Transform>, ITransform
    {
    }

    public class TransformFacadeProvider : FacadeProvider<TransformFacade, Transform>
    {
    }
}

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI
{
    public class InputFieldFacade : Facade<InputField>, IInputField
    {
    }

    public class InputFieldFacadeProvider : FacadeProvider<InputFieldFacade, InputField>
    {
    }

    public class ButtonFacade : Facade<Button>, IButton
    {
    }

    public class ButtonFacadeProvider : FacadeProvider<ButtonFacade, Button>
    {
    }

    public class ToggleFacade : Facade<Toggle>, IToggle
    {
    }

    public class ToggleFacadeProvider : FacadeProvider<ToggleFacade, Toggle>
    {
    }
}

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI.Text
{
    public class TextFacade : Facade<UnityEngine.UI.Text>, IText
    {
    }

    public class TextFacadeProvider : FacadeProvider<TextFacade, UnityEngine.UI.Text>
    {
    }
}
