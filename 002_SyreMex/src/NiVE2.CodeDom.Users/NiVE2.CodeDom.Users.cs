// NiVE2.CodeDom.Users: LastSelectedObject.cs imports this namespace but uses none of its types;
// declaring it (without types) lets that using compile.
namespace NiVE2.CodeDom.Users
{
}
