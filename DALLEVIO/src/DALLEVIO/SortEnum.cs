/*
 * Sort direction values stored as unsigned integers, with None as zero.
 */
namespace DALLEVIO
{
    public enum SortEnum : uint
    {
        None = 0,

        Ascending = 1,

        Descending = 2
    }
}
