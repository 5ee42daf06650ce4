/*
 * Signs data with a DSA private key loaded from a CSP blob and checks a signature against a public
 * key blob. The signature is handled as a string made by ToBase64String and read back with
 * ToBytesFromBase64.
 */
#region Using Directives

using System.Security.Cryptography;

#endregion

public static class Crypto
{
	public static string GenerateDsaSignature(byte[] privateDsaCspBlob, byte[] inputData)
	{
		var dsa = new DSACryptoServiceProvider();
		dsa.ImportCspBlob(privateDsaCspBlob);
		return dsa.SignData(inputData).ToBase64String();
	}
	
	public static bool VerifyDsaSignature(byte[] publicDsaCspBlob, byte[] inputData, string signature)
	{
		var dsa = new DSACryptoServiceProvider();
		dsa.ImportCspBlob(publicDsaCspBlob);
		return dsa.VerifyData(inputData, signature.ToBytesFromBase64());
	}
}
