/*
 * An internal class with nothing but an empty constructor.
 */
#region System Namespace Directives


#endregion

internal class EmbeddedResourceFinder
{
	public EmbeddedResourceFinder()
	{
	}
}
