using System;
#pragma warning disable 1591
namespace Evsanor.IIEditor.Framework.Serialization
{
	using System.Diagnostics;
	using System.Reflection;
	using System.Runtime.Serialization;

	// Fixup cross-parent assmbly dependencies
	// Serializer assumes parent assemble is VTS.dll
	internal sealed class DeserializationBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			Type typeToDeserialize;

			try {
				typeToDeserialize = Type.GetType(typeName, false, true);
				if ( typeToDeserialize == null ) {
					// Extract the assembly name, strip the version information 
					string assembly = assemblyName.Split(',')[0];
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					for(int i=0; i < assemblies.Length; i++ ) {
						if ( assemblies[i].FullName.IndexOf(assembly) != -1 ) {
							// Found the target assembly,
							// try and load the type from THAT assembly
							typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblies[i].FullName));
							if ( typeToDeserialize == null && typeName == "Evsanor.IIEditor.Components.TokenStore" ) {
								// Workaround
								typeName = "TokenStore";
								typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblies[i].FullName));
							}
							break;
						}
					}
				}
			} 
			catch (System.Exception e) {
				Debug.WriteLine("Oops", e.ToString());
				typeToDeserialize = typeof(string);
			}
			return typeToDeserialize;
		}
	}
}
