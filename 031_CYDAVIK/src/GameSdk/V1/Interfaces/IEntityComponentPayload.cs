/*
 * Data form of one entity component: a component path, type names and dynamic settings, with
 * getters that return the component and settings Types and an IEntityComponentSettings instance.
 */
using System;
using CYDAVIK.JsonServices.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IEntityComponentPayload {
        string ComponentPath { get; set; }
        string ComponentType { get; set; }
        IDynamicObject Settings { get; set; }
        string SettingsType { get; set; }

        Type GetComponentType();
        IEntityComponentSettings GetSettings();
        Type GetSettingsType();
    }
}
