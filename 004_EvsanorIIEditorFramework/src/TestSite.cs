/*
 * A minimal ISite that carries only a settable name and reports design mode.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Evsanor.IIEditor.Framework
{
	internal class TestSite :ISite, IServiceProvider
	{
		private string mName = string.Empty;

		internal TestSite(string name)
		{
			this.mName = name;
		}


		#region IServiceProvider Members

		/// <summary>
		/// Offers no services, no component and no container: every lookup returns null, while
		/// DesignMode is always true.
		/// </summary>
		public object GetService(Type serviceType)
		{
			return null;
		}

		#endregion

		#region ISite Members

		public IComponent Component
		{
			get
			{
				return null;
			}
		}

		public IContainer Container
		{
			get
			{
				return null;
			}
		}

		public string Name
		{
			get
			{
				return mName;
			}
			set
			{
				mName = value;
			}
		}

		public bool DesignMode
		{
			get
			{
				return true;
			}
		}

		#endregion
	}
}
