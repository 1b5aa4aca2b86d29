/*
 * Settings contract whose only member compares one settings object with another.
 */
using BelvoTia.Common.Data;

namespace ZaldeVel.ChipAndPin.Interface
{
	public interface ISettings
	{
		bool SameAs(ISettings other);
	}
}
