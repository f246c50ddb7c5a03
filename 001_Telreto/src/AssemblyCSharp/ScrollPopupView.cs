/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace AssemblyCSharp
{
	public class ScrollPopupView
	{
		public ScrollPopupView ()
		{
		}
	}
}
