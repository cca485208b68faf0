/*
 * Person categories with explicit hex values; no member has the value 1, so Child is 2 and Male is
 * 3.
 */
namespace PelteDex.Shared
{
    public enum PersonTypes
    {
        Infant               = 0x00,
        Child                = 0x02,
        Male                 = 0x03,
        Female               = 0x04,
        Pregnant             = 0x05,
        Lactating            = 0x06
    }
}
