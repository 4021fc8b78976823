using System;
#pragma warning disable 1591
namespace Evsanor.IIEditor.Framework.Serialization
{
	using System.Diagnostics;
	using System.Drawing;
	using System.Reflection;
	using System.Runtime.Serialization;
	using System.Windows.Forms;

	// Fixup cross-parent assmbly dependencies
	// Serializer assumes parent assemble is VTS.dll
	// Only the types that an item's properties hold are built: the item's own data types (sources,
	// responses, tokens, pictures) and the lists, fonts, colours and pictures within them.
	internal sealed class DeserializationBinder : SerializationBinder {
		private static readonly Type[] valueTypes = { typeof(System.Collections.ArrayList), typeof(Font),
			typeof(FontStyle), typeof(GraphicsUnit), typeof(Color), typeof(Size), typeof(Bitmap), typeof(PictureBoxSizeMode) };

		private static bool IsItemType(Type type) {
			if ( type == null )
				return false;
			if ( Array.IndexOf(valueTypes, type) != -1 )
				return true;
			return type.Assembly.GetName().Name.StartsWith("Evsanor.IIEditor.") && !typeof(System.ComponentModel.Component).IsAssignableFrom(type);
		}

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
							// Another assembly whose name holds the one asked for may come first.
							if ( typeToDeserialize != null )
								break;
						}
					}
				}
			} 
			catch (System.Exception e) {
				Debug.WriteLine("Oops", e.ToString());
				throw new SerializationException("Cannot resolve type " + typeName, e);
			}
			if ( !IsItemType(typeToDeserialize) )
				throw new SerializationException("Type " + typeName + " is not one that an item holds");
			return typeToDeserialize;
		}
	}
}
