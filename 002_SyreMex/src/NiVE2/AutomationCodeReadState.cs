/*
 * Five named states for reading automation code, with None as zero.
 */
namespace NiVE2
{
    enum AutomationCodeReadState
    {
        None,
        MainCode,
        MethodCode,
        UsingNamespace,
        Reference,
    }
}
