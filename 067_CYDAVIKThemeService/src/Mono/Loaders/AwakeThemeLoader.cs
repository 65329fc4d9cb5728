/*
 * Starts loading every listed theme resolver when Unity calls Awake, without anything awaiting the
 * result.
 */
using UnityEngine;

namespace CYDAVIK.ThemeService.Mono.Loaders
{
    public sealed class AwakeThemeLoader : ThemeLoader
    {
        private async void Awake() => await Load();
    }
}
