/*
 * At module load, emits small in-memory assemblies named PresentationFramework, PresentationCore
 * and System.Xaml holding empty ContentControl and UserControl classes, a Visibility enum and an
 * IComponentConnector interface, saves each to bytes, and hooks the default load context's
 * Resolving event to load them by name. Module keeps one builder per assembly name so types
 * declared under the same name land in one assembly. Every type is created before the save loop,
 * since Register saves only after all declarations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

// Stand-in for the identities of the WPF types that the parts name in their signatures: WPF does not run on
// Linux, so these empty types only let classes that mention them load; nothing of WPF is ever called.
internal static class WpfTypeIdentities
{
    /// <summary>
    /// Keyed by simple assembly name; the Resolving handler looks up the same key, so a request for
    /// PresentationFramework gets the image holding both control classes.
    /// </summary>
    private static readonly Dictionary<string, PersistedAssemblyBuilder> Builders = new Dictionary<string, PersistedAssemblyBuilder>();
    private static readonly Dictionary<string, ModuleBuilder> Modules = new Dictionary<string, ModuleBuilder>();

    [ModuleInitializer]
    internal static void Register()
    {
        // UserControl derives from this emitted ContentControl, so the created type is passed on
        // as its base.
        var contentControl = Class("PresentationFramework", "System.Windows.Controls.ContentControl", typeof(object));
        Class("PresentationFramework", "System.Windows.Controls.UserControl", contentControl);
        Enum("PresentationCore", "System.Windows.Visibility", "Visible", "Hidden", "Collapsed");
        // Each tuple names an abstract void method and its parameter types; Connect takes an int
        // and an object, InitializeComponent takes none.
        Interface("System.Xaml", "System.Windows.Markup.IComponentConnector", ("Connect", new[] { typeof(int), typeof(object) }), ("InitializeComponent", Type.EmptyTypes));
        var images = new Dictionary<string, byte[]>();
        foreach (var builder in Builders)
        {
            var stream = new MemoryStream();
            builder.Value.Save(stream);
            images[builder.Key] = stream.ToArray();
        }
        // Resolving fires only after normal probing fails to find an assembly; each call wraps the
        // saved bytes in a fresh stream, and unknown names return null so other handlers or the
        // failure proceed.
        AssemblyLoadContext.Default.Resolving += (context, name) =>
            images.TryGetValue(name.Name, out var image) ? context.LoadFromStream(new MemoryStream(image)) : null;
    }

    private static ModuleBuilder Module(string assemblyName)
    {
        if (!Modules.TryGetValue(assemblyName, out var module))
        {
            var builder = new PersistedAssemblyBuilder(new AssemblyName(assemblyName) { Version = new Version(10, 0, 0, 0) }, typeof(object).Assembly);
            Builders[assemblyName] = builder;
            Modules[assemblyName] = module = builder.DefineDynamicModule(assemblyName);
        }
        return module;
    }

    private static Type Class(string assemblyName, string name, Type baseType)
    {
        var type = Module(assemblyName).DefineType(name, TypeAttributes.Public, baseType);
        type.DefineDefaultConstructor(MethodAttributes.Public);
        type.CreateType();
        return type;
    }

    private static void Enum(string assemblyName, string name, params string[] members)
    {
        // Each literal takes its index, so Visible is 0, Hidden 1 and Collapsed 2.
        var type = Module(assemblyName).DefineEnum(name, TypeAttributes.Public, typeof(int));
        for (var i = 0; i < members.Length; i++)
            type.DefineLiteral(members[i], i);
        type.CreateType();
    }

    private static void Interface(string assemblyName, string name, params (string Name, Type[] Parameters)[] methods)
    {
        var type = Module(assemblyName).DefineType(name, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
        foreach (var method in methods)
            type.DefineMethod(method.Name, MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot, typeof(void), method.Parameters);
        type.CreateType();
    }
}
