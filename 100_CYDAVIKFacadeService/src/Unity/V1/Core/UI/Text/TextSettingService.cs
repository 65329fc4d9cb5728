/*
 * Records which implementation type serves a setting interface for a component type, keyed by the
 * (setting, component) pair; binding the same pair again overwrites the earlier type.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;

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
}
