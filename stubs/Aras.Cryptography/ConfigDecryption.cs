// Stand-in for the maker's Aras.Cryptography.ConfigDecryption, for running here.
// The maker's key and format for encrypted config values are not available, so a configured
// value is taken as plain text and returned as it is.
namespace Aras.Cryptography;

/// <summary>
/// Turns a password stored in a configuration file into the clear value.
/// </summary>
public static class ConfigDecryption
{
    public static string Decrypt(string value)
    {
        return value;
    }
}
