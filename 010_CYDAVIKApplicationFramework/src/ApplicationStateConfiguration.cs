/*
 * Concrete state configuration assets, creatable from the Unity editor's Create menu.
 */
using UnityEngine;

namespace CYDAVIK.ApplicationFramework
{
    [CreateAssetMenu(fileName = "Application Configuration", menuName = "Application Framework/Configurations/Application")]
    public class ApplicationStateConfiguration : StateConfiguration
    {
    }
}
