/*
 * A namespace of the framework that TestQuestion imports but that holds no type of its own.
 */

// Host communication; its calls go through the driver's interfaces in VTSExternalItem.
namespace Evsanor.IIEditor.Framework.IPC
{
}
