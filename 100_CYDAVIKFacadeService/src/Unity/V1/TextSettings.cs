using System;
using System.Collections.Generic;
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

    public interface ITextBoldSetting
    {
    }

    public interface ITextItalicSetting
    {
    }

    public interface ITextFontSizeSetting
    {
    }
}

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI.Text
{
    public class TextSettingService : ITextSettingService
    {
        private readonly Dictionary<(Type, Type), Type> _settings = new Dictionary<(Type, Type), Type>();

        public void BindSetting<TSetting, TImplementation, TComponent>() where TImplementation : TSetting, new()
        {
            _settings[(typeof(TSetting), typeof(TComponent))] = typeof(TImplementation);
        }
    }

    public class TextBoldSetting : ITextBoldSetting
    {
    }

    public class TextItalicSetting : ITextItalicSetting
    {
    }

    public class TextFontSizeSetting : ITextFontSizeSetting
    {
    }
}
