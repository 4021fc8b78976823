using System;
using System.Collections;

namespace Evsanor.IIEditor.Framework
{
	public class ComponentHelper
	{
		/// <summary>
		/// Creates an object from a saved type attribute, "Full.Type.Name, AssemblyName".
		/// A type that cannot be found or created is reported in errors and gives null.
		/// </summary>
		public static object CreateComponent(string typeName, ArrayList errors)
		{
			try
			{
				Type type = Type.GetType(typeName, false);
				if (type == null)
				{
					string fullName = typeName.Split(',')[0].Trim();
					foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						type = assembly.GetType(fullName, false);
						if (type != null)
							break;
					}
				}
				if (type == null)
				{
					errors.Add(string.Format("Unknown component type {0}", typeName));
					return null;
				}
				return Activator.CreateInstance(type);
			}
			catch (Exception ex)
			{
				errors.Add(string.Format("Cannot create {0}: {1}", typeName, ex.Message));
				return null;
			}
		}
	}
}
