/*
 * Character span stored as begin and end, where end is begin plus length.
 */
namespace ARE
{
	public class Range
	{
		public int begin;
		public int end;

		public Range(int index, int length)
		{
			begin = index;
			end = index + length;
		}
	}
}
