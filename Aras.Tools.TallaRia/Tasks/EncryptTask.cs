/*
 * Hashes a configured value with MD5 or SHA256 and stores the resulting text in the package
 * configuration under the configured property name. The algorithm is picked by comparing its name
 * to the two constants without regard to case, and any other name fails the task before anything
 * is stored.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Aras.Tools.TallaRia.Interfaces;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Tasks.Common;

namespace Aras.Tools.TallaRia.Tasks;

/// <summary>Provides encrypt functionality for build script.</summary>
internal class EncryptTask(Encrypt encrypt, IPackageConfigWrapper packageConfigWrapper) : BaseTask(encrypt.FailOnError)
{
    #region Constants

    /// <summary>
    ///     Name of MD5 algorithm
    /// </summary>
    private const string MD5 = "md5";

    /// <summary>
    ///     Name of SHA256 algorithm
    /// </summary>
    private const string SHA256 = "sha256";

    #endregion

    #region Private fields

    /// <summary>
    ///     Store setting for encrypt
    /// </summary>
    private readonly Encrypt _encrypt = encrypt;

    private readonly IPackageConfigWrapper _packageConfigWrapper = packageConfigWrapper;

    #endregion

    #region Methods

    /// <summary>
    ///     Calc encrypting string by algorithm
    /// </summary>
    protected override void ExecuteTask(CancellationToken cancellationToken)
    {
        string encryptResult;
        string algorithm = _encrypt.Algorithm;
        // A name such as "MD5" or "Md5" matches as well; a null algorithm matches neither branch
        // and ends in the exception below.
        if (string.Equals(algorithm, MD5, StringComparison.OrdinalIgnoreCase))
        {
            encryptResult = IOM.Innovator.ScalcMD5(_encrypt.Value);
        }
        else if (string.Equals(algorithm, SHA256, StringComparison.OrdinalIgnoreCase))
        {
            encryptResult = ScalcSHA256(_encrypt.Value);
        }
        else
        {
            // Nothing is written to the configuration on this path, so the target property keeps
            // whatever value it had.
            throw new NotSupportedException();
        }

        // The property is created if absent and overwritten if present, so a later task reading it
        // sees only the latest hash.
        _packageConfigWrapper.AddOrUpdatePropertyConfig(_encrypt.Property, encryptResult);
    }

    private static string ScalcSHA256(string value)
    {
        string result;
        using (var hash = new SHA256CryptoServiceProvider())
        {
            // The value is turned into ASCII bytes, so any character outside ASCII becomes '?'
            // before hashing. Each of the 32 hash bytes becomes two uppercase hex digits, so bytes
            // 0x0A and 0xFF give "0AFF" and the whole result is 64 characters, the capacity given
            // to the builder.
            result = hash.ComputeHash(Encoding.ASCII.GetBytes(value)).Aggregate(new StringBuilder(64),
                (sb, b) => sb.Append(b.ToString("X2", CultureInfo.InvariantCulture))).ToString();
        }

        return result;
    }

    #endregion
}
