/*
 * The namespace of the framework's host communication; TestQuestion imports it, and its calls
 * go through the driver's interfaces in VTSExternalItem.
 */
namespace Evsanor.IIEditor.Framework.IPC
{
}
