/*
 * Three sort columns, Category, Name and Directory, with Category as zero.
 */
using NiVE2.Properties;

namespace NiVE2
{
    enum SortColumn
    {
        Category,
        Name,
        Directory
    }
}
