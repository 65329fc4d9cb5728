using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;

namespace CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text
{
    /// <summary>
    /// Which setting type serves a setting interface for a text component type.
    /// </summary>
    public interface ITextSettingService
    {
        void BindSetting<TSetting, TImplementation, TComponent>() where TImplementation : TSetting, new();
    }
}
