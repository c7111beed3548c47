// Stand-in for the Jalrano framework: the marker of a service class.
namespace Jalrano
{
    public interface IService
    {
    }
}
