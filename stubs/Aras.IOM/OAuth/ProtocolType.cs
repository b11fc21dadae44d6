// Stand-in for the PLM client library's OAuth protocol choice (Aras.IOM.OAuth), for running here.
// The project only passes it through a constructor.
namespace Aras.IOM.OAuth
{
    public enum ProtocolType
    {
        Default
    }
}
