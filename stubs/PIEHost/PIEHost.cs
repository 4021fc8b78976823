/*
 * Stand-in for the authoring host's module interface (the real one comes with the authoring host,
 * which is not available here): the contract a module the host loads implements, and the delegate
 * through which the module sends its own requests to the host. It has the members the module's
 * proxy (IIENetModuleProxy) implements; the namespace is the one the module uses them under.
 */
using System;

namespace IIENetModule
{
	/// <summary>The host's callback: the module's request (an XML message) to the host.</summary>
	public delegate void CallbackString(string request);

	/// <summary>A module the authoring host loads to edit its content.</summary>
	public interface IPIENetModule
	{
		/// <summary>The message schemas the module speaks.</summary>
		string GetMessagingSchemas();

		string InitializeModule(string moduleParams);

		/// <summary>Creates the module's window in the host's window; returns its handle.</summary>
		IntPtr CreatePIEWindow(IntPtr hWndParent, int x, int y, int width, int height);

		/// <summary>A host request or response (XML); returns the module's answer (XML).</summary>
		string ProcessHostMessage(string requestXML);

		/// <summary>Delivers the content the module asked for as bytes.</summary>
		string SetContentBlob(string resourceTag, byte[] resource);

		/// <summary>Delivers the content the module asked for as a file.</summary>
		string SetContentFile(string resourceTag, string resourceURI);

		/// <summary>The content the module said it saves under the tag.</summary>
		byte[] GetContentBlob(string resourceTag);

		void Destroy();

		/// <summary>Sets the callback through which the module sends its requests.</summary>
		void SetModuleRequest(CallbackString moduleRequest);
	}
}
