// Stand-in for SRDebugger (the in-game debug panel): it holds the option containers; the host lists them and uses an option by name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SRDebugger;
using SRDebugger.Services;

public static class SRDebug
{
    public static IDebugService Instance { get; private set; }

    /// <summary>
    /// The host's handle on the panel (null before Init).
    /// </summary>
    internal static DebugService Panel => Instance as DebugService;

    // A test that resets the engine starts a new app: the old app's option containers go with it.
    static SRDebug()
    {
        UnityEngine.EngineLoop.Resetting += () => Instance = null;
    }

    public static void Init()
    {
        Instance ??= new DebugService();
    }
}

namespace SRDebugger
{
    public delegate void ActionCompleteCallback(bool success);

    /// <summary>
    /// Order of an option inside its category (lower first).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }

        public int SortPriority { get; }
    }
}

namespace SRDebugger.Services
{
    public interface IDebugService
    {
        void AddOptionContainer(object container);
        void RemoveOptionContainer(object container);
        void ShowBugReportSheet(ActionCompleteCallback onComplete = null, bool takeScreenshot = true, string descriptionContent = null);
    }

    /// <summary>
    /// An option is a public property (a value row) or a public method without parameters (a button) of a container,
    /// named by its [DisplayName] (else its member name) and grouped by its [Category].
    /// </summary>
    internal sealed class DebugService : IDebugService
    {
        private readonly List<object> _containers = new List<object>();

        public void AddOptionContainer(object container)
        {
            if (!_containers.Contains(container))
            {
                _containers.Add(container);
            }
        }

        public void RemoveOptionContainer(object container)
        {
            _containers.Remove(container);
        }

        // The sheet's text is what a tester would read and send: printed.
        public void ShowBugReportSheet(ActionCompleteCallback onComplete = null, bool takeScreenshot = true, string descriptionContent = null)
        {
            Console.WriteLine("[SRDebugger] bug report sheet:" + Environment.NewLine + descriptionContent);
            onComplete?.Invoke(true);
        }

        /// <summary>
        /// The host's view of the panel: one line per option, "Category/Name" and a property's value.
        /// </summary>
        internal IEnumerable<string> ShowOptions()
        {
            return Options().Select(o => o.FullName + (o.Member is PropertyInfo property ? " = " + property.GetValue(o.Container) : ""));
        }

        /// <summary>
        /// The host presses a button or reads a value (value null) or sets a value. The name is "Category/Name" or a Name
        /// no other option has. Returns what the panel shows after, or throws when there is no such option.
        /// </summary>
        internal string UseOption(string name, string value = null)
        {
            name = name.Trim();
            List<Option> found = Options().Where(o => string.Equals(o.FullName, name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (found.Count == 0)
            {
                found = Options().Where(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            if (found.Count != 1)
            {
                throw new ArgumentException((found.Count == 0 ? "no debug option " : "more than one debug option ") + name
                    + (found.Count == 0 ? "" : ": " + string.Join(", ", found.Select(o => o.FullName))));
            }
            Option option = found[0];
            if (option.Member is MethodInfo method)
            {
                method.Invoke(option.Container, null);
                return option.FullName + " pressed";
            }
            PropertyInfo property = (PropertyInfo)option.Member;
            if (value != null)
            {
                property.SetValue(option.Container, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            return option.FullName + " = " + property.GetValue(option.Container);
        }

        private IEnumerable<Option> Options()
        {
            return _containers.ToList().SelectMany(container => container.GetType()
                .GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .Where(m => m is PropertyInfo p && p.GetIndexParameters().Length == 0
                    || m is MethodInfo f && !f.IsSpecialName && f.GetParameters().Length == 0)
                .Select(m => new Option(container, m))
                .GroupBy(o => o.Category)
                .SelectMany(g => g.OrderBy(o => o.Sort)));
        }

        private sealed class Option
        {
            internal Option(object container, MemberInfo member)
            {
                Container = container;
                Member = member;
                Category = member.GetCustomAttribute<CategoryAttribute>()?.Category ?? "Default";
                Name = member.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? member.Name;
                Sort = member.GetCustomAttribute<SortAttribute>()?.SortPriority ?? 0;
            }

            internal object Container { get; }
            internal MemberInfo Member { get; }
            internal string Category { get; }
            internal string Name { get; }
            internal int Sort { get; }
            internal string FullName => Category + "/" + Name;
        }
    }
}
