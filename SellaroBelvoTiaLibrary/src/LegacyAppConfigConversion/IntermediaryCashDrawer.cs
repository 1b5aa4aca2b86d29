/*
 * Name and byte id pair for one cash drawer in legacy settings.
 */
namespace Sellaro.BelvoTia.Library.LegacyAppConfigConversion
{
    public class IntermediaryCashDrawer
    {
        public string Name { get; set; }

        public byte Id { get; set; }

    }
}
