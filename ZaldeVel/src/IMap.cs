/*
 * Maps a source to a destination; the in and out variance lets an IMap<object,string> serve as an
 * IMap<string,object>.
 */
namespace ZaldeVel
{
	public interface IMap<in TSource, out TDest>
	{
		TDest Map(TSource source);
	}
}
