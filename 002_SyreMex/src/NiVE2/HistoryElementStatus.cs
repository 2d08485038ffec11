/*
 * Four history element states, with None as the default zero value.
 */
namespace NiVE2
{
    enum HistoryElementStatus
    {
        None,
        Normal,
        Now,
        Undid
    }
}
