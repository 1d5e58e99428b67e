// Stand-in for the Spine runtime (not the real one): only its namespace, which one script names in a using.
namespace Spine.Unity
{
    internal class Placeholder { }
}
