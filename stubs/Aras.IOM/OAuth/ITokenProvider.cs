// Stand-in for the PLM client library's OAuth token provider type (Aras.IOM.OAuth), for running here.
// The project only names it in a constructor signature, so it has no members.
namespace Aras.IOM.OAuth
{
    public interface ITokenProvider
    {
    }
}
