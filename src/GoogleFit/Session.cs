/*
 * Declares an empty Session type that has only a parameterless constructor.
 */
namespace GoogleFit
{
	public class Session
	{

		public Session()
		{
			
		}

	}
}
