/*
 * Exposes a developer key and secret, and loads configuration from a path.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments.TriPosConfiguration
{
	public interface ITriPosConfigurationReader
	{
		string DeveloperKey { get; }

		string DeveloperSecret { get;  }

		void Load(string elementConfigPath);
	}
}
