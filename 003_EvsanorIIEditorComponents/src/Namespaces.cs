/*
 * Namespaces of the framework that component files import but that hold no type of their own.
 */

// Data definitions shared by the components.
namespace Evsanor.IIEditor.Framework.DataDictionary
{
}

// Type editors of the designer.
namespace Evsanor.IIEditor.Framework.Designer.TypeEditors
{
}
