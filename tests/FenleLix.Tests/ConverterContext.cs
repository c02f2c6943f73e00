using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Loader;

namespace FenleLix.Tests
{
	/// <summary>
	/// FenleLix loaded once more, in a context that gives it stand-ins for the two WPF types its value
	/// converters build on (the runtime's own WindowsBase holds neither), so the converters can be made
	/// and called there by name; nothing of WPF is called.
	/// </summary>
	internal class ConverterContext : AssemblyLoadContext
	{
		private readonly Dictionary<string, byte[]> _images = new Dictionary<string, byte[]>
		{
			["WindowsBase"] = Image("WindowsBase", "System.Windows.DependencyObject", TypeAttributes.Public),
			["PresentationFramework"] = Image("PresentationFramework", "System.Windows.Data.IValueConverter",
				TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract)
		};

		public Assembly FenleLix => LoadFromAssemblyPath(typeof(Models.MainApplicationModel).Assembly.Location);

		protected override Assembly Load(AssemblyName name)
		{
			return _images.TryGetValue(name.Name, out var image) ? LoadFromStream(new MemoryStream(image)) : null;
		}

		private static byte[] Image(string assemblyName, string typeName, TypeAttributes attributes)
		{
			var builder = new PersistedAssemblyBuilder(new AssemblyName(assemblyName) { Version = new Version(10, 0, 0, 0) }, typeof(object).Assembly);
			var type = builder.DefineDynamicModule(assemblyName).DefineType(typeName, attributes);
			if (!type.IsInterface)
			{
				type.DefineDefaultConstructor(MethodAttributes.Public);
			}
			type.CreateType();
			var stream = new MemoryStream();
			builder.Save(stream);
			return stream.ToArray();
		}
	}
}
