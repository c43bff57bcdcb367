/*
 * Wraps a 32-bit unsigned integer in a struct named size_t.
 */
namespace FFmpeg.AutoGen
{
	public unsafe struct size_t
	{
		public uint value;
	}
}
