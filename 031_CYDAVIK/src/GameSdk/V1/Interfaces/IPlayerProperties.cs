/*
 * Key-value store of player properties: typed and untyped get and set, int and float increment and
 * decrement, key checks, clearing, and export or import as a payload.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IPlayerProperties {
        /// <summary>
        /// defaultValue falls back to default(T), for example 0 for int or null for reference
        /// types.
        /// </summary>
        T Get<T>(string key, T defaultValue = default(T));
        Object Get(string key);

        IPlayerPropertiesPayload GetPropertiesPayload();

        void ImportPropertiesPayload(IPlayerPropertiesPayload playerPropertiesPayload);

        void Set<T>(string key, T value);
        void Set(string key, object value);

        void Increment(string key, float value);
        void Increment(string key, int value);

        void Decrement(string key, float value);
        void Decrement(string key, int value);

        bool HasKey(string key);

        void Clear();
    }
}
