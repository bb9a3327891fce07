/*
 * Names two document generators, numbered from 1 so a default zero matches neither.
 */
namespace ExternalAccountancy.Utils
{
    public enum DocGenerators
    {
        ServiceCard = 1,
        ProductSerianNo = 2
    }
}
