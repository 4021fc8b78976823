/*
 * Declares an empty class with a no-op constructor and no state.
 */
namespace Evsanor.IIEditor.Components.Media
{
	public class TestClass
	{
		public TestClass()
		{
		}
	}
}
