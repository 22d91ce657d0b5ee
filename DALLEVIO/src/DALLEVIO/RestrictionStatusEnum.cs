/*
 * Six named unsigned status values, from OK at zero to Ignore at five.
 */
using Brarorio.LS.Messages;

namespace DALLEVIO
{
    public enum RestrictionStatusEnum : uint
    {
        OK = 0,

        True = 1,

        False = 2,

        Unknown = 3,

        NotExists = 4,

        Ignore = 5
    }
}
