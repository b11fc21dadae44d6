/*
 * Encrypts byte arrays with an RSA public key that is read from an XML-serialized RSAParameters
 * resource embedded in the executing assembly. The key is loaded once, by the static field
 * initializer, before Encrypt first runs. If the resource stream is not found, nothing is imported
 * and the provider keeps the key it generated itself.
 */
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Aras.Tools.TallaRia.Helpers;

namespace Aras.Tools.TallaRia.Implementations
{
	internal class RSACryptoHelper
	{
		private static RSACryptoServiceProvider _cryptoProvider = InitializeCryptoProvider();
		private static XmlSerializer _deserializerRsaParameters;
		
		private RSACryptoHelper(){}

		private static RSACryptoServiceProvider InitializeCryptoProvider()
		{
			_cryptoProvider = new RSACryptoServiceProvider();
			// The serializer is assigned here, inside the initializer of the provider field, so it
			// exists before Deserialize is called below.
			_deserializerRsaParameters = new XmlSerializer(typeof(RSAParameters));
			
			var fullResourceName = ResourcesHelper.GetFullNameResourceFile("Aras.Tools.TallaRia.Resources.public_key");
			using (var reader = Assembly.GetExecutingAssembly().GetManifestResourceStream(fullResourceName))
			{
				if (reader != null)
				{
					var rsaParameters = (RSAParameters)_deserializerRsaParameters.Deserialize(reader);
					_cryptoProvider.ImportParameters(rsaParameters);
				}
			}

			return _cryptoProvider;
		}

		internal static byte[] Encrypt(byte[] data)
		{
			// Passing false selects PKCS#1 v1.5 padding rather than OAEP, which limits the input
			// to the key size in bytes minus 11.
			return _cryptoProvider.Encrypt(data, false);
		}
	}
}
