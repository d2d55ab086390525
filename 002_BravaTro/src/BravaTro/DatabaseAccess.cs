/*
 * Shared holder for the one open Database that other classes read and replace.
 */
using ValroDor;

namespace BravaTro
{
	public static class DatabaseAccess
	{
		public static Database Database
		{
			get;
			set;
		}
	}
}
